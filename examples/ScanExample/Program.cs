/*
 * Command-line entry that prints scan reports to the console and runs one of two scans: every
 * document in a folder, or one document into a single index file. Main makes itself the status
 * sink of the ScanManager singleton before it picks a mode, so status lines, progress and
 * completion all print here. A bad argument list prints usage and exits with 1.
 */
using System;
using System.IO;
using Riptide.Common;

namespace Riptide.Examples
{
    // The caller's part: a ScanStatus that prints, then one of ScanManager's scans.
    class Program : ScanStatus
    {
        public void UpdateStatus( String status )
        {
            Console.WriteLine( status );
        }

        public void SetProgress( float percentage )
        {
            // The percentage arrives as a fraction and is truncated toward zero: 0.85 prints 85%.
            Console.WriteLine( (int)( percentage * 100 ) + "%" );
        }

        public void DoneProcessing()
        {
            Console.WriteLine( "done" );
        }

        [STAThread]
        static int Main( string[] args )
        {
            ScanManager manager = ScanManager.GetInstance();
            manager.SetScanStatus( new Program() );
            int pageOffset = 0;

            if ( args.Length == 2 && Directory.Exists( args[ 0 ] ) )
            {
                String destDir = args[ 1 ];
                // PerformScan gets the output folder with a trailing separator, as the tests also
                // pass it; "out" becomes "out\" on Windows.
                if ( !destDir.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
                    destDir += Path.DirectorySeparatorChar;
                manager.PerformScan( args[ 0 ], destDir );
            }
            else if ( args.Length >= 2 && args.Length <= 5 && File.Exists( args[ 0 ] )
                && ( args.Length < 3 || args[ 2 ] == "csv" || args[ 2 ] == "rtf" )
                && ( args.Length < 4 || Int32.TryParse( args[ 3 ], out pageOffset ) )
                && ( args.Length < 5 || args[ 4 ] == "trial" ) )
            {
                ScanManager.OutputFormat format = args.Length > 2 && args[ 2 ] == "rtf"
                    ? ScanManager.OutputFormat.FORMAT_RTF : ScanManager.OutputFormat.FORMAT_CSV;
                // Trace: "book.doc index.rtf rtf 10 trial" has five arguments, so the format is
                // RTF, the page offset is 10 and trial is on; a page offset that fails to parse
                // falls through to usage.
                manager.ScanWordDocument( args[ 0 ], args[ 1 ], pageOffset, args.Length == 5, format );
            }
            else
            {
                Console.WriteLine( "usage: ScanExample <folder> <outputFolder> | <file.doc> <indexFile> [csv|rtf] [pageOffset] [trial]" );
                return 1;
            }
            return 0;
        }
    }
}
