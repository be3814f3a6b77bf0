/*
 * Callback the scanner uses to report status text, progress and completion.
 */
using System;

namespace Riptide.Common
{
    public interface ScanStatus
    {
        void UpdateStatus( String status );

        /// <summary>
        /// Takes a fraction, not a percent: up to 0.8 while pages are read, 0.99 before output.
        /// </summary>
        void SetProgress( float percentage );

        /// <summary>
        /// Called when a single-document scan ends, even after a failure.
        /// </summary>
        void DoneProcessing();
    }
}
