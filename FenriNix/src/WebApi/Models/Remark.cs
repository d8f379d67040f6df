/*
 * One flight remark: its text and an indicator string.
 */
namespace FenriNix.WebApi.Models
{
    public class Remark
    {
        public string text { get; set; }
        public string indicator { get; set; }
    }
}
