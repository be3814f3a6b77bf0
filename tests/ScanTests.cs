/*
 * Tests that run whole documents through ScanManager on the Word stub, each in a fresh GUID-named
 * temp folder. Doc writes the pages joined by form feeds, which the stub reads as page breaks.
 * xUnit builds a new instance per test, so the constructor hands the shared singleton a new
 * Recorder each time; its OnStatus hook lets a test act on each file a scan reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Riptide.Common;
using Xunit;

namespace Riptide.Common.Tests
{
    public class ScanTests
    {
        private class Recorder : ScanStatus
        {
            public List<String> Statuses = new List<String>();
            public List<float> Progress = new List<float>();
            public int Done;
            public Action<String> OnStatus = s => { };

            public void UpdateStatus( String status ) { Statuses.Add( status ); OnStatus( status ); }
            public void SetProgress( float percentage ) { Progress.Add( percentage ); }
            public void DoneProcessing() { ++Done; }
        }

        private readonly ScanManager manager = ScanManager.GetInstance();
        private readonly Recorder status = new Recorder();
        private readonly String dir = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() ) + Path.DirectorySeparatorChar;

        public ScanTests()
        {
            Directory.CreateDirectory( dir );
            manager.SetScanStatus( status );
        }

        private String Doc( String name, params String[] pages )
        {
            File.WriteAllText( dir + name, String.Join( "\f", pages ) );
            return dir + name;
        }

        private String Scan( String input, int pageOffset, bool isTrial, ScanManager.OutputFormat format )
        {
            manager.ScanWordDocument( input, dir + "index", pageOffset, isTrial, format );
            return File.ReadAllText( dir + "index" ).Replace( "\r\n", "\n" );
        }

        [Fact]
        public void PerformScanIndexesEachDocInTheFolder()
        {
            Doc( "a.doc", "Hans sailed to Rome.", "Hans wrote books." );
            Doc( "b.doc", "The river passed Paris." );
            Doc( "~$a.doc", "Temporary London." );
            Doc( "notes.txt", "Notes on Berlin." );
            String dest = Path.Combine( dir, "out" ) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory( dest );

            manager.PerformScan( dir, dest );

            List<String> indexes = new List<String>();
            foreach ( String csv in Directory.GetFiles( dest, "*.csv" ) )
                indexes.Add( File.ReadAllText( csv ) );
            // Ordinal order puts uppercase first, so the b.doc index starting "Paris" precedes the
            // one starting "books"; the file listing order itself is not fixed.
            indexes.Sort( String.CompareOrdinal );
            Assert.Equal( new[] { "Paris\t\t1\r\nriver\t\t1\r\n", "books\t\t2\r\nHans\t\t1, 2\r\nRome\t\t1\r\n" }, indexes );
            Assert.Equal( 2, Directory.GetFiles( dest, "*_w1.txt" ).Length );
            status.Statuses.Sort( String.CompareOrdinal );
            // ~$a.doc gets no status and no index, while notes.txt is reported but adds no CSV
            // index.
            Assert.Equal( new[] { dir + "a.doc", dir + "b.doc", dir + "notes.txt" }, status.Statuses );
        }

        [Fact]
        public void ScanWordDocumentWritesTheIndexAndReportsProgress()
        {
            String book = Doc( "book.doc", "Hans sailed to Rome.", "Hans wrote books." );

            // Offset 10 shifts the printed pages: pages 1 and 2 print as 11 and 12.
            Assert.Equal( "books\t\t12\nHans\t\t11, 12\nRome\t\t11\n", Scan( book, 10, false, ScanManager.OutputFormat.FORMAT_CSV ) );
            // Checked only after the first scan, since the later scans keep appending to this
            // list.
            Assert.Equal( new[] { 0.4f, 0.8f, 0.85f, 0.9f, 0.95f, 0.99f }, status.Progress.ToArray() );
            Assert.Equal( 1, status.Done );

            Assert.Equal( "B\n\nbooks, 2\n\nH\n\nHans, 1, 2\n\nR\n\nRome, 1\n", Scan( book, 0, false, ScanManager.OutputFormat.FORMAT_RTF ) );

            String[] pages = new String[ 30 ];
            for ( int i = 0; i < pages.Length; ++i )
                pages[ i ] = "Rome.";
            // In trial mode the thirty-page document lists Rome only on pages 1 to 25.
            Assert.Equal( "Rome\t\t1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25\n",
                Scan( Doc( "long.doc", pages ), 0, true, ScanManager.OutputFormat.FORMAT_CSV ) );

            // The format argument has a default. A missing input still raises DoneProcessing, the
            // fourth call here, and writes no index.
            manager.ScanWordDocument( dir + "missing.doc", dir + "none", 0, false );
            Assert.Equal( 4, status.Done );
            Assert.False( File.Exists( dir + "none" ) );
        }

        [Fact]
        public void ScanJoinsOfPhrasesAndProperNames()
        {
            String book = Doc( "names.doc", "She read the Writings of Hans Paris was far from New York City. Berlin kept a History of Rome Vienna had sent." );

            // "Writings of Hans" becomes entry Hans with subentry " Writings of " in the middle
            // column, and likewise for History of Rome; "New York City" stays one entry, while
            // "Hans Paris" and "Rome Vienna" split.
            Assert.Equal( "Berlin\t\t1\nHans\t Writings of \t1\nNew York City\t\t1\nParis\t\t1\nRome\t History of \t1\nVienna\t\t1\n",
                Scan( book, 0, false, ScanManager.OutputFormat.FORMAT_CSV ) );
        }

        [Fact]
        public void CorrespondenceFileHasARowForEveryEntry()
        {
            List<InvertedEntry> list = new List<InvertedEntry>();
            list.Add( new InvertedEntry( "Hans", 1, 1, false ) );
            list.Add( new InvertedEntry( "Rome", 1, 2, false ) );
            // With the application Visible, the stub echoes each cell's text as "row, column,
            // text" to the console, which is how the table is read here.
            TextWriter console = Console.Out;
            StringWriter shown = new StringWriter();
            Console.SetOut( shown );
            try
            {
                manager.CreateIndexCorrespondenceFile( dir + "table.doc", list );
            }
            finally
            {
                Console.SetOut( console );
            }
            // Two entries give two rows, each with the entry's word in both columns.
            Assert.Equal( "1, 1, Hans\n1, 2, Hans\n2, 1, Rome\n2, 2, Rome\n", shown.ToString().Replace( "\r\n", "\n" ) );
        }

        [Fact]
        public void ScanEntireWordDocumentCopiesTheWholeText()
        {
            Doc( "a.doc", "Hans sailed.", "Rome." );
            String copied = null;
            // The hook calls ScanEntireWordDocument on each file PerformScan reports and keeps
            // what that call left on the clipboard.
            status.OnStatus = file =>
            {
                manager.ScanEntireWordDocument( file, dir, dir );
                copied = Clipboard.GetText();
            };
            manager.PerformScan( dir, dir );

            // The stub's content "Hans sailed.\fRome.\r" is copied with its final paragraph mark
            // turned into CRLF and the form feed kept.
            Assert.Equal( "Hans sailed.\fRome.\r\n", copied );
        }
    }
}
