/*
 * Wraps App Center crash reporting: starting and enabling it, raising a test crash, reading the
 * last crash report and whether the last run crashed, and reporting handled exceptions with an
 * optional message.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;

namespace FenriNix.Services.IO
{
    public interface ICrashHandlerService
    {
        void Start();
        Task Enable(bool enabled = true);
        void GenerateTestCrash();
        Task<ErrorReport> LastCrash();
        Task<bool> CrashedDuringLastRun();
        void ReportError(Exception exception);
        void ReportError(string message, Exception exception);
    }
}
