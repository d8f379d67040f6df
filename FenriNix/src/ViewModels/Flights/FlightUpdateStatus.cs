namespace FenriNix.ViewModels.Flights
{
    using Extensions;
    using Prism.Mvvm;
    using System;

    /// <summary>
    /// Both values are fixed at construction and never refresh as time passes.
    /// </summary>
    public class FlightUpdateStatus 
    {
        /// <summary>
        /// Gets the last update time (or null if never updated)
        /// </summary>
        public DateTime? LastUpdateTime { get; private set; }

        /// <summary>
        /// Gets a value indicating whether user is up to date with the current status.
        /// </summary>
        /// <value><c>true</c> if this instance is up to date; otherwise, <c>false</c>.</value>
        public bool IsUpToDate { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlightUpdateStatus"/> class.
        /// </summary>
        /// <param name="lastUpdated">The last updated.</param>
        public FlightUpdateStatus(DateTime? lastUpdated)
        {
            SetUpdateStatus(lastUpdated);
        }


        private void SetUpdateStatus(DateTime? lastUpdated)
        {
            // Never updated counts as not up to date.
            if (!lastUpdated.HasValue)
            {
                LastUpdateTime = null;
                IsUpToDate = false;
            }
            else
            {
                LastUpdateTime = lastUpdated.Value.ToSwedishDateTime();

                // Age is measured from the unconverted value against the local clock. Exactly 3
                // minutes still counts as up to date, and a future time gives a negative
                // difference, which also counts as up to date.
                TimeSpan difference = DateTime.Now - lastUpdated.Value;

                // 3 min
                if (difference.TotalMinutes > 3)
                {
                    IsUpToDate = false;
                }
                else
                {
                    IsUpToDate = true;
                }
            }
        }
    }
}
