/*
 * Declares an empty view model whose parameterless constructor sets no state.
 */
using Prism.Commands;
using FenriNix.Extensions;
using FenriNix.Globalization;

namespace FenriNix.ViewModels.Destination
{
    public class DestinationViewModel
    {
        public DestinationViewModel()
        {
        }
    }
}
