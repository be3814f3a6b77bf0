// A stand-in for Microsoft Word's interop assembly, which can't run here: only the members
// that the indexer calls. A document is a UTF-8 text file, a form feed is a page break, and the
// content ends with Word's final paragraph mark '\r'. Selection.Copy uses the system clipboard.
using System;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public enum WdGoToItem { wdGoToPage = 1 }
    public enum WdGoToDirection { wdGoToAbsolute = 1 }
    public enum WdStatistic { wdStatisticPages = 2 }

    public interface _Application
    {
        bool Visible { get; set; }
        Documents Documents { get; }
    }

    public class ApplicationClass : _Application
    {
        private readonly Documents documents;

        public ApplicationClass()
        {
            documents = new Documents( this );
        }

        // a visible instance is Word's window, left open for the user
        public bool Visible { get; set; }

        public Documents Documents
        {
            get { return documents; }
        }

        /// <summary>
        /// Word's Quit shuts the application down and honours SaveChanges; this one ignores every
        /// argument and does nothing.
        /// </summary>
        public void Quit( ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument )
        {
            // nothing is held open between calls
        }
    }

    public class Documents
    {
        private readonly _Application application;

        internal Documents( _Application application )
        {
            this.application = application;
        }

        public Document Open( ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
            ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate,
            ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate,
            ref object Format, ref object Encoding, ref object Visible )
        {
            // Only FileName is read; Word also applies ReadOnly, the passwords, Format, Encoding
            // and Visible, all ignored here.
            return new Document( application, File.ReadAllText( (string)FileName, System.Text.Encoding.UTF8 ) + "\r" );
        }

        public Document Add( ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible )
        {
            return new Document( application, "\r" );
        }
    }

    public interface _Document
    {
        Window ActiveWindow { get; }
        Bookmarks Bookmarks { get; }
        Tables Tables { get; }
        Range Range( ref object Start, ref object End );
        Range GoTo( ref object What, ref object Which, ref object Count, ref object Name );
    }

    public class Document : _Document
    {
        internal readonly _Application Application;
        internal readonly string Text;
        private readonly Window window;

        internal Document( _Application application, string text )
        {
            Application = application;
            Text = text;
            window = new Window( this );
        }

        public Window ActiveWindow
        {
            get { return window; }
        }

        public Range Content
        {
            get { return new Range( this, 0, Text.Length ); }
        }

        public Bookmarks Bookmarks
        {
            get { return new Bookmarks( this ); }
        }

        public Tables Tables
        {
            get { return new Tables( this ); }
        }

        public Range Range( ref object Start, ref object End )
        {
            return new Range( this, (int)Start, (int)End );
        }

        // a collapsed range at the start of page Count; like Word, a page past the last gives the last
        public Range GoTo( ref object What, ref object Which, ref object Count, ref object Name )
        {
            int start = 0;
            int pageBreak = Text.IndexOf( '\f' );
            for ( int page = 1; page < (int)Count && pageBreak >= 0; ++page )
            {
                start = pageBreak + 1;
                pageBreak = Text.IndexOf( '\f', start );
            }
            return new Range( this, start, start );
        }

        /// <summary>
        /// Statistic and the footnote flag are ignored, so every request gets the form-feed page
        /// count; Word returns whichever statistic is asked for.
        /// </summary>
        public int ComputeStatistics( WdStatistic Statistic, ref object IncludeFootnotesAndEndnotes )
        {
            return Text.Split( '\f' ).Length;
        }

        public void Close( ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument )
        {
            // the file was read whole on opening
        }
    }

    public class Window
    {
        private readonly Document document;
        private readonly Selection selection;

        internal Window( Document document )
        {
            this.document = document;
            selection = new Selection( new Range( document, 0, 0 ) );
        }

        public Document Document
        {
            get { return document; }
        }

        public Selection Selection
        {
            get { return selection; }
        }
    }

    public class Selection
    {
        internal Range Range;

        internal Selection( Range range )
        {
            Range = range;
        }

        // like Word, a paragraph mark is copied as a line break
        public void Copy()
        {
            System.Windows.Forms.Clipboard.SetText( Range.Text.Replace( "\r", "\r\n" ) );
        }

        public void WholeStory()
        {
            Range = Range.Document.Content;
        }
    }

    public class Range
    {
        internal readonly Document Document;
        // "row, column" when this range is a table cell, whose text is kept here
        private readonly string cell;
        private string cellText;

        internal Range( Document document, int start, int end, string cell = null )
        {
            Document = document;
            Start = start;
            End = end;
            this.cell = cell;
            ParagraphFormat = new ParagraphFormat();
        }

        public int Start { get; set; }
        public int End { get; set; }
        public ParagraphFormat ParagraphFormat { get; private set; }

        public string Text
        {
            get { return cell == null ? Document.Text.Substring( Start, End - Start ) : cellText; }
            // Word's setter replaces the range's text in the document; here the value is only
            // stored, read back only for cell ranges, and echoed to the console when the
            // application is Visible.
            set
            {
                cellText = value;
                if ( Document.Application.Visible )
                    Console.WriteLine( cell + ", " + value );
            }
        }

        public void Select()
        {
            Document.ActiveWindow.Selection.Range = this;
        }
    }

    public class ParagraphFormat
    {
        public float SpaceAfter { get; set; }
    }

    public class Bookmarks
    {
        private readonly Document document;

        internal Bookmarks( Document document )
        {
            this.document = document;
        }

        // only Word's built-in bookmark for the end of the document
        public Bookmark Item( ref object Index )
        {
            // Word reports a missing member as a COMException with this message, not as an
            // ArgumentException.
            if ( (string)Index != @"\endofdoc" )
                throw new ArgumentException( "The requested member of the collection does not exist." );
            return new Bookmark( new Range( document, document.Text.Length, document.Text.Length ) );
        }
    }

    public class Bookmark
    {
        internal Bookmark( Range range )
        {
            Range = range;
        }

        public Range Range { get; private set; }
    }

    public class Tables
    {
        private readonly Document document;

        internal Tables( Document document )
        {
            this.document = document;
        }

        public Table Add( Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior )
        {
            // Word inserts the table into the document at Range; here the document text stays
            // unchanged and every cell range is collapsed at Range.Start.
            return new Table( document, Range, NumRows, NumColumns );
        }
    }

    public class Table
    {
        private readonly Cell[ , ] cells;

        internal Table( Document document, Range range, int rows, int columns )
        {
            Range = range;
            cells = new Cell[ rows, columns ];
            for ( int row = 1; row <= rows; ++row )
                for ( int column = 1; column <= columns; ++column )
                    cells[ row - 1, column - 1 ] = new Cell( new Range( document, range.Start, range.Start, row + ", " + column ) );
        }

        public Range Range { get; private set; }

        public Cell Cell( int Row, int Column )
        {
            return cells[ Row - 1, Column - 1 ];
        }
    }

    public class Cell
    {
        internal Cell( Range range )
        {
            Range = range;
        }

        public Range Range { get; private set; }
    }
}
