using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Word = Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using System.Reflection;




namespace Riptide.Common
{
    public class ScanManager
    {
        public enum OutputFormat{ FORMAT_CSV, FORMAT_RTF };

        private static ScanManager _instance; //only one at a time
        private ScanStatus _status;
        private Word.ApplicationClass wordApp;

        /// <summary>
        /// Created lazily on the first call; later calls return the same object.
        /// </summary>
        public static ScanManager GetInstance()
        {
            if ( _instance == null )
                _instance = new ScanManager();
            return _instance;
        }

        // Microsoft Word options

        // true - OF phrases will be output the way MSWord does
        // false - OF phrases will be shortened into "Writings of Hans".
        private bool MSWORDIDX = false;

        // when executing a trial run (e.g. for Quick Look), only scan this number of pages
        private int MAXPAGES = 25;

        public ScanManager()
        {

        }

        public void SetScanStatus( ScanStatus status )
        {
            _status = status;
        }

        /******************************************************
         * usage example
         * 
         * PerformScan( @"C:\Projects\test\txt", @"C:\Projects\test\output\" );
         * 
         ******************************************************/
        public void PerformScan( string srcDir, string destDir )
        {
            object missing = Type.Missing;
            // This instance is shared by ScanDir, ScanFile and the three-argument
            // ScanWordDocument, which need it set before they run.
            wordApp = new Word.ApplicationClass();

            // for each entry in the Collection
            ScanDir( srcDir, destDir );

            wordApp.Quit( ref missing, ref missing, ref missing );

        }

        /******************************************************
         * usage
         * 
         * ScanDir(@"C:\Projects\test\input" );
         * 
         ******************************************************/

        /******************************************************
         * runs ScanFile(...) on each file in a directory
         * 
         * Parameters:
         *  srcDir - where the source doc files are located
         *  destDir - where to write the output .txt files     
         *  
         ******************************************************/
        public void ScanDir( string srcDir, string destDir )
        {
            // Top-level files only; subdirectories are not searched.
            string[] filenames = Directory.GetFiles( srcDir );
            foreach ( string filename in filenames )
            {
                // temp MSWord files start with ~$...., so ignore them.
                if ( !Path.GetFileName( filename ).StartsWith( "~" ) )
                    ScanFile( filename, srcDir, destDir );
            }
        }

        /******************************************************
         * Calls the right function for each file type
          Params:
            filename - name of the source file
            srcDir - the source directory
            destDir - the destination directory
         ******************************************************/
        public void ScanFile( string filename, string srcDir, string destDir )
        {
            // A failing file is logged and skipped, so the rest of the directory is still scanned.
            try
            {
                // _status is optional on this path.
                if ( _status != null )
                    _status.UpdateStatus( filename );

                // Only names ending in ".doc", matched case-sensitively, are scanned, so ".DOC"
                // and ".docx" files are not.
                if ( filename.EndsWith( ".doc" ) )
                    ScanWordDocument(filename, srcDir, destDir);
            }
            catch ( Exception ex )
            {
                Console.WriteLine( ex );
            }
        } // ScanFile()

        
        /******************************************************
         * attempts to scan a single Word document
         * 
         * Params:
         *  filename = name of the source file
         *  srcDir = source directory
         *  destDir = destination directory
         *  
         *  
         ******************************************************/
        public void ScanWordDocument( string filename, string srcDir, string destDir )
        {
            // Relies on wordApp from PerformScan. destDir is joined by plain concatenation, so it
            // needs a trailing separator.
            Console.WriteLine( filename );

            // default null fields
            object fileName = filename;
            object missing = Type.Missing;

            // open the file
            Word.Document theDoc = wordApp.Documents.Open( ref fileName, ref missing, ref missing,
                ref missing,ref missing, ref missing,ref missing, ref missing,ref missing, 
                ref missing,ref missing, ref missing );

            // init start and end of documents
            object start = 0;
            object end = 0;

            // Prefix for every file this scan writes, taken from the current tick count.
            string destDocID = "" + DateTime.Now.Ticks;


            // intialize a range of the whole document
            Word.Range range = theDoc.ActiveWindow.Document.Range( ref start, ref end );

            // just set to whatever
            object goToPage = 1;


            // page text counter
            // 1-based
            int page = 1;


            // fields
            object goToItem = Word.WdGoToItem.wdGoToPage;
            // GoTo item and direction shared by every page jump; goToPage supplies the 1-based
            // page number.
            object goToDirection = Word.WdGoToDirection.wdGoToAbsolute;

            // create the w1 time of inverted list
            List<InvertedEntry> w1 = new List<InvertedEntry>();

            // for each word-document-page
            
            Word.Range range2 = null;

            // Each pass reads one page, from its start to one character before the next page's
            // start, or to the end of the content on the last page, after which the loop ends.
            do
            {
                Console.WriteLine( "page " + page );

                // indivdual page counter
                goToPage = page;

                // go to the particular page
                range = theDoc.ActiveWindow.Document.GoTo(ref goToItem, ref goToDirection, ref goToPage, ref missing);

                // go to the start of the next page
                goToPage = page + 1; //since it's 1-based, this will give us the beginning of the next page
                range2 = theDoc.ActiveWindow.Document.GoTo(ref goToItem, ref goToDirection, ref goToPage, ref missing);

                // Trims the page range to end one character before the next page starts. On the
                // last page the GoTo for page + 1 lands on this page's start again, so the page
                // runs to the end of the content. An empty page ends the loop.
                range.End = range2.Start > range.Start ? range2.Start - 1 : theDoc.Content.End;
                if ( range.Start >= range.End )
                    break;


                // convert to text
                range.Select();
                theDoc.ActiveWindow.Selection.Copy();

                // Page text passes through the system clipboard, so the calling thread must be
                // STA, and whatever the user had copied is replaced. If the clipboard holds no
                // text, GetData returns null and ToString throws.
                IDataObject dataInClip = Clipboard.GetDataObject();
                String stringInClip = dataInClip.GetData( DataFormats.Text ).ToString();

                // add page contents to inverted list
                AddToInvertedList( w1, stringInClip, page );

                if ( ScanConstants.DEBUG )
                    File.WriteAllText( destDir + destDocID + "s" + page + "_src.txt", stringInClip );

                // increment page number
                ++page;
            }
            while ( range.End < theDoc.Content.End );


            // store w1 = inverted list
            DumpInvertedList( destDir + destDocID + "s" + page + "_w1.txt", w1 );

            // process the document
            List<InvertedEntry> w7 = this.ProcessDocument( w1, destDir, destDocID + "s" + page );


            // The index file is "<ticks>.csv" inside destDir, with tab-separated contents.
            OutputCSVIndex( w7, destDir, destDocID + ".csv" );

            // close the document
            theDoc.Close( ref missing, ref missing, ref missing );
        }



        /******************************************************
         * parameters
         *      filename - the full path to a MSWord file
         *      outputFilename - the output index file
         *      pageOffset - a number to be added to a document's page number.  Used to
         *                  sync a .doc page to the original published page.
         * 
         *      isTrial - if true, only scans some content of the document. Meant for the Quick-Look
         *                  feature on the web-site.
         * 
         ******************************************************/
        public void ScanWordDocument( string inputFilename, string outputFilename, int pageOffset, bool isTrial )
        {
            ScanWordDocument( inputFilename, outputFilename, pageOffset, isTrial, OutputFormat.FORMAT_CSV );
        }


        public void ScanWordDocument( string inputFilename, string outputFilename, int pageOffset, bool isTrial, OutputFormat format )
        {

            // Any failure is logged and swallowed, and DoneProcessing still runs afterwards.
            // _status is used without null checks here, so SetScanStatus must be called first.
            try
            {
                object missing = Type.Missing;
                wordApp = new Word.ApplicationClass();

                /****************
                 * overhead junk
                 * 
                 ****************/


                Console.WriteLine( inputFilename );

                object objFilename = inputFilename;

                // open the file
                Word.Document theDoc = wordApp.Documents.Open( ref objFilename, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing );

                // init start and end of documents
                object start = 0;
                object end = 0;

                string destDocID = "" + DateTime.Now.Ticks;

                // Passed as IncludeFootnotesAndEndnotes, so footnotes and endnotes are left out of
                // the count.
                object includeFootnotesAndEndnotes = false;
                // find out how many pages
                int totalPagesInFile = theDoc.ComputeStatistics( Word.WdStatistic.wdStatisticPages, ref includeFootnotesAndEndnotes );

                /*****************
                 * end overhead junk
                 * 
                 *****************/

                // intialize a range of the whole document
                Word.Range range = theDoc.ActiveWindow.Document.Range( ref start, ref end );

                // just set to whatever
                object goToPage = 1;


                // page text counter
                // 1-based
                int page = 1;


                // fields
                object goToItem = Word.WdGoToItem.wdGoToPage;
                object goToDirection = Word.WdGoToDirection.wdGoToAbsolute;

                // create the w1 time of inverted list
                List<InvertedEntry> w1 = new List<InvertedEntry>();

                // for each word-document-page

                Word.Range range2 = null;

                // In trial mode the loop also stops once page passes MAXPAGES. With 25, pages 1 to
                // 25 are read, and the increment to 26 ends it.
                do
                {
                    // A failing page is logged and skipped. page still advances, so the next pass
                    // tries the following page.
                    try
                    {


                        Console.WriteLine( "page " + page );

                        // indivdual page counter
                        goToPage = page;

                        // go to the particular page
                        range = theDoc.ActiveWindow.Document.GoTo(ref goToItem, ref goToDirection, ref goToPage, ref missing);

                        // go to the start of the next page
                        goToPage = page + 1; //since it's 1-based, this will give us the beginning of the next page
                        range2 = theDoc.ActiveWindow.Document.GoTo(ref goToItem, ref goToDirection, ref goToPage, ref missing);

                        // Same page bounds and stop test as in the three-argument overload.
                        range.End = range2.Start > range.Start ? range2.Start - 1 : theDoc.Content.End;
                        if ( range.Start >= range.End ) break;

                        // this is where we call back to the "outside world"
                        _status.SetProgress( (float)page / totalPagesInFile * 0.8f ); // progress bar @ 80%
                        _status.UpdateStatus( "Processing page " + page );


                        // convert to text
                        range.Select();
                        theDoc.ActiveWindow.Selection.Copy();

                        IDataObject dataInClip = Clipboard.GetDataObject();
                        String stringInClip = dataInClip.GetData( DataFormats.Text ).ToString();

                        // add page contents to inverted list
                        AddToInvertedList( w1, stringInClip, page + pageOffset );


                        if ( ScanConstants.DEBUG )
                            File.WriteAllText( destDocID + "s" + page + "_src.txt", stringInClip );
                    }
                    catch ( Exception e )
                    {
                        Console.WriteLine( e );
                    }

                    // increment page number
                    ++page;
                }
                while ( range.End < theDoc.Content.End && ( !isTrial || ( isTrial && !( page > MAXPAGES ) ) ) );


                // store w1 = inverted list
                if ( ScanConstants.DEBUG )
                    DumpInvertedList( destDocID + "s" + page + "_w1.txt", w1 );

                // process the document
                List<InvertedEntry> w7 = this.ProcessDocument( w1, "", destDocID + "s" + page );


                // UPDATE PROGRESS BAR
                _status.SetProgress( 0.99f );

                // Any other format value writes no file.
                if ( format == OutputFormat.FORMAT_CSV )
                    OutputCSVIndex( w7, outputFilename );
                else if ( format == OutputFormat.FORMAT_RTF )
                    OutputRTFIndex(w7, outputFilename);

                // close the document and the application
                theDoc.Close( ref missing, ref missing, ref missing );
                wordApp.Quit( ref missing, ref missing, ref missing );
                // Cleared so that a later call starts a fresh instance.
                wordApp = null;


                // clean-up
                w7.Clear();
                w7 = null;
                w1.Clear();
                w1 = null;

            }
            catch ( Exception e )
            {
                Console.WriteLine( e );

                // quit the hidden Word started above, with the document it holds open
                if ( wordApp != null )
                {
                    object missing = Type.Missing;
                    wordApp.Quit( ref missing, ref missing, ref missing );
                    wordApp = null;
                }
            }

            // Runs even after a caught exception, so the window closes on failure as well as on
            // success.
            _status.DoneProcessing();  // signal to auto-close the window

        }

        /******************************************************
         * sorts w4 as required
         * 
         * "It's sorted alphabetically, and ... we ignore both apostrophies and punctuation. 
         * However, if there is a word, then a comma followed by a space and a second word, 
         * we sort the part after the comma as though it were prior to the first word -- and 
         * effectively as though the comma were a space and we ignored the surname in the 
         * first word -- this just for sort purposes. The reason is that surnames of more 
         * than one word happen."
         * 
         *     // from WIKI http://en.wikipedia.org/wiki/List_of_comparators#C.23
         * 
         ******************************************************/
        public void SortInvertedList( List<InvertedEntry> list )
        {
            // The order comes from InvertedListComparer. Merging and the letter-grouped output
            // both rely on equal words ending up next to each other.
            list.Sort( new InvertedListComparer() );
        }

        // index entries are in list, output them to a table in a new Word document
        public void CreateIndexCorrespondenceFile( string filename, List<InvertedEntry> list )
        {
            object missing = Type.Missing;
            // "\endofdoc" is Word's built-in bookmark for the end of the document.
            object endOfDoc = @"\endofdoc";

            // Opens a separate, visible Word instance and leaves it open with the new document for
            // the user.
            Word._Application indexApp = new Word.ApplicationClass();
            indexApp.Visible = true;

            Word._Document indexDoc = indexApp.Documents.Add( ref missing, ref missing, ref missing, ref missing );

            // create a table at the end of the document
            Word.Table theTable;
            Word.Range wordBookmarkRange = indexDoc.Bookmarks.Item( ref endOfDoc ).Range;
            // The table has list.Count rows and 2 columns: the word, then GetIndexEntry's result.
            theTable = indexDoc.Tables.Add( wordBookmarkRange, list.Count, 2, ref missing, ref missing );

            theTable.Range.ParagraphFormat.SpaceAfter = 6;

            // write each row
            for ( int i = 0; i < list.Count; ++i )
            {
                // store word
                String theWord = list[i].Word;
                theTable.Cell( i + 1, 1 ).Range.Text = theWord;

                // index entry string
                theWord = GetIndexEntry( list[i].Word );
                theTable.Cell( i + 1, 2 ).Range.Text = theWord;
            }
        }

        // determine a word's index entry, based on indexing rules.
        public string GetIndexEntry( string w )
        {
            // Returns the word unchanged, so both table columns hold the same text.
            return w;
        }

        /******************************************************
         * output the index from the algorithm to a tab-separated file
         * this is the entry point, which calls the next function.
        // ******************************************************/

        public void OutputCSVIndex( List<InvertedEntry> list, String dir, String filename )
        {
            OutputCSVIndex( list, dir + filename );
        }

        public void OutputCSVIndex( List<InvertedEntry> list, String filename )
        {
            StringBuilder sb = new StringBuilder();
            

            foreach ( InvertedEntry entry in list )
            {
                if ( entry.IsStopWord )
                    continue;

                String word = entry.Word;
                String reverse = "";

                // Splits at the first comma only when it is not the first character. "Hans,
                // Writings of " gives "Hans" and " Writings of " with its leading space. Text
                // after any later comma stays in the second part, and a trailing comma leaves it
                // empty.
                int indexOfComma = entry.Word.IndexOf( "," );
                if ( indexOfComma > 0 )
                {
                    word = entry.Word.Substring( 0, indexOfComma );
                    if ( indexOfComma + 1 < entry.Word.Length )
                        reverse = entry.Word.Substring( indexOfComma + 1 );
                }

                // Each line holds the word, a tab, the inverted part (possibly empty), a tab, the
                // sorted pages, then CRLF.
                sb.Append( word ).Append( "\t" ).Append( reverse ).Append( "\t" )
                    .Append( entry.GetSortedPageListString() ).Append( "\r\n" );
            }

            File.WriteAllText( filename, sb.ToString() );

        } // OutputIndex2CSV

        public void OutputRTFIndex(List<InvertedEntry> list, String dir, String filename)
        {
            OutputRTFIndex(list, dir + filename);
        }
        /// <summary>
        /// Writes plain text with no RTF markup. Entries are grouped under an uppercase
        /// first-letter heading, followed by a blank line, with a blank line also before each
        /// heading after the first.
        /// </summary>
        public void OutputRTFIndex(List<InvertedEntry> list, String filename)
        {

            String lastFirstLetter = "";
            String lastWord = "";
            StringBuilder sb = new StringBuilder();

            foreach (InvertedEntry entry in list)
            {
                if (entry.IsStopWord)
                    continue;

                String word = entry.Word;
                String reverse = "";

                // Empty words are skipped before word[0] is read.
                if ( word.Length < 1 )
                {
                    continue;
                }

                // The heading is taken from the first character of the full word, before the comma
                // split, and compared ignoring case.
                if (!word[0].ToString().ToUpper().Equals( lastFirstLetter.ToUpper()))
                {
                    if (!String.IsNullOrEmpty(lastFirstLetter))
                        sb.AppendLine();
                    lastFirstLetter = word[0].ToString().ToUpper();
                    sb.AppendLine(lastFirstLetter);
                    sb.AppendLine();
                }


                int indexOfComma = entry.Word.IndexOf(",");
                if (indexOfComma > 0)
                {
                    word = entry.Word.Substring(0, indexOfComma);
                    if (indexOfComma + 1 < entry.Word.Length)
                        reverse = entry.Word.Substring(indexOfComma + 1);
                }

                // A headword equal to the previous one (exact, case-sensitive, untrimmed) is
                // written as a subentry line: tab, inverted part, tab, pages.
                if ( word.Equals( lastWord ) )
                {
                    sb.Append("\t").Append( reverse ).Append("\t").Append(entry.GetSortedPageListString()).Append("\r\n");
                }
                else
                {
                    // A new headword with an inverted part goes on its own line, with the trimmed
                    // part and its pages indented below it. Otherwise the line is "word, pages".
                    if (!String.IsNullOrEmpty(reverse) )
                    {
                        sb.Append( word.Trim() ).Append( "\r\n" );
                        sb.Append( "\t" ).Append( reverse.Trim() ).Append( ", " ).Append( entry.GetSortedPageListString() ).Append( "\r\n" );
                    }
                    else
                    {
                        sb.Append(word.Trim()).Append(", ").Append(entry.GetSortedPageListString()).Append("\r\n");
                    }
                }

                // lastWord keeps the untrimmed headword, so the equality test above compares
                // untrimmed text.
                lastWord = word;

            }

            File.WriteAllText(filename, sb.ToString());

        } // OutputRTFIndex

        // for debug, since we don't want to output index entries all the time.
        public void DumpInvertedList( String filename, List<InvertedEntry> list )
        {
            StringBuilder sb = new StringBuilder();

            foreach ( InvertedEntry entry in list )
            {
                // Stop-word entries are prefixed with "*". Pages come from GetPageListString
                // rather than the sorted form the index writers use.
                sb.Append( entry.IsStopWord ? "*" : "" )
                    .Append( entry.Word ).Append( "\t" )
                    .Append( entry.GetPageListString() ).Append( "\r\n" );
            }

            File.WriteAllText( filename, sb.ToString() );

        } // method


        /******************************************************
         * modifies input to be a string that can be fed into an array
         * splitter and returns an array of inverted entries, where
         * each entry is the word, including punctuation and a record of
         * where in the doc it was found.
         ******************************************************/
        public void AddToInvertedList( List<InvertedEntry> list, string textData, int pageNumber )
        {
            // Line breaks become " . " so each line end reads like a sentence end. "\r\n" is
            // replaced first; replacing "\n" first would leave a stray "\r" in the text.
            textData = textData.Replace( "\r\n", " . " ).Replace( "\n", " . " );

            // splits string according to the BASE delimiters
            String[] words = textData.Split( ScanConstants.BASICDELIMITERS, StringSplitOptions.None );

            foreach ( String w in words )
            {
                // Split keeps empty strings under StringSplitOptions.None, so runs of delimiters
                // produce empties, which are dropped here.
                if ( String.IsNullOrEmpty( w ) )
                    continue;

                String lastWord = w.ToLower();
                String actualWord = w;
                Boolean doSimpleAdd = false;

                // don't split on a period following an abbreviation
                if ( w.EndsWith( "." ) )
                {
                    if ( !ListManager.GetInstance().Abbreviations.ContainsKey(lastWord) )
                    {
                        actualWord = w.Substring( 0, w.Length - 1 );
                        doSimpleAdd = true;
                    }
                }
                else
                {
                    // Words ending in "." skip this trimming, so a leading split char stays on
                    // them. Each leading split char removed adds a "." marker before the word. Any
                    // number of trailing ones add just one marker after it, because doSimpleAdd is
                    // only a flag. If '(' and ',' are split chars, "((Rome," gives ".", ".",
                    // "Rome", ".". The length checks keep at least one character.
                    if ( w.Length > 1 )
                    {
                        Boolean keepLooking = false;
                        Char firstChar;
                        Char lastChar;
                        do
                        {
                            firstChar = actualWord[0];
                            lastChar = actualWord[ actualWord.Length - 1 ];
                            keepLooking = false;
                            if ( actualWord.Length > 1 && ListManager.GetInstance().SplitChars.ContainsKey(firstChar) )
                            {
                                // add period (end of sentence) marker
                                list.Add( 
                                    new InvertedEntry( ".", 1, pageNumber, true )
                               );

                                actualWord = actualWord.Substring( 1 );

                                keepLooking = true;
                            }
                            if ( actualWord.Length > 1 && ListManager.GetInstance().SplitChars.ContainsKey(lastChar) )
                            {
                                actualWord = actualWord.Substring( 0, actualWord.Length - 1 );

                                doSimpleAdd = true;
                                keepLooking = true;
                            }
                            
                        }
                        while ( keepLooking );
                    }
                }

                // add it to the inverted list as a single word, then add a period
                if ( ListManager.GetInstance().StopWords.ContainsKey( actualWord.ToLower() ) )
                {
                    list.Add(
                        new InvertedEntry( actualWord, 1, pageNumber, true )
                       );
                }
                else
                {
                    list.Add(
                        new InvertedEntry( actualWord, 1, pageNumber, false )
                       );
                }
                if ( doSimpleAdd )
                {
                    list.Add(
                        new InvertedEntry( ".", 1, pageNumber, true )
                       );
                }
            }

        }//AddToInvertedList

        /******************************************************
         * scans an entire Word Document
         * 
         * didn't do too much here. Just copies the whole
         * text through the clipboard
         ******************************************************/
        public void ScanEntireWordDocument( string filename, string srcDir, string destDir )
        {
            string destDocID = "" + DateTime.Now.Ticks;

            // default null fields
            object fileName = filename;
            object missing = Type.Missing;

            // open the file
            Word.Document theDoc = wordApp.Documents.Open( ref fileName, ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing );

            theDoc.ActiveWindow.Selection.WholeStory();
            theDoc.ActiveWindow.Selection.Copy();

            IDataObject dataInClip = Clipboard.GetDataObject();
            String stringInClip = dataInClip.GetData( DataFormats.Text ).ToString();

            theDoc.Close( ref missing, ref missing, ref missing );
        }

        /// <summary>
        /// Pipeline: w1 raw tokens, w2 "of" phrases, w3 joined proper names, w4 significant words
        /// sorted, w5 merged, w6 scrubbed. _status is used without a null check.
        /// </summary>
        List<InvertedEntry> ProcessDocument( List<InvertedEntry> w1, String destDir, String docID)
        {
            // 1. create w2 = InvertedEntry[ w1.Length ]
            List<InvertedEntry> w2 = new List<InvertedEntry>( w1.Count );
            // Pre-filled to w1's length because PhraseScan_OF assigns by index, including slots
            // before and after the cursor. The List indexer throws for indexes that were never
            // added.
            for ( int i = 0; i < w1.Count; ++i )
                w2.Add( new InvertedEntry() );

            // 2. phrase scan on OF
            PhraseScan_OF( w1, w2 );

            _status.SetProgress( 0.85f );  // progress bar @ 85%

            // Reflags stop words after the phrase scan. Entries are only ever set to stop words
            // here, never cleared.
            foreach ( InvertedEntry entry in w2 )
            {
                if ( entry == null )
                {
                    continue;
                }

                String w = entry.Word;
                if ( w == null )
                    continue;
                if ( ListManager.GetInstance().StopWords.ContainsKey( w.ToLower() ) )
                    entry.IsStopWord = true;
            }

            // 3. write w2 = :w2.txt
            if ( ScanConstants.DEBUG )
                DumpInvertedList( destDir + docID + "_w2.txt", w2 );

            // 4. create w3 = InvertedEntry[ w2.Length ]
            // 5. foreach w in w2
            //    { if startsupercase && !w.issw && !w.isphrase
            //      { walk forward
            //          newWord += w_x;
            //          mark_blank( w_x )
            //          while startsupper && !issw && !isphrase
            //          { walk forward
            //              newWord += w_x;
            //              mark_blank( w_x )
            //          }
            //      }
            //      w3 = newWord
            //    }
            List<InvertedEntry> w3 = new List<InvertedEntry>( w2.Count );
            // Same reason as for w2: ProperNameScan writes w3 by index. Slots folded into a joined
            // name are never written and keep their placeholder entry.
            for ( int i = 0; i < w2.Count; ++i )
                w3.Add( new InvertedEntry() );
            this.ProperNameScan( w2, w3 );

            _status.SetProgress( 0.9f ); // 90%

            // 6. write w3 = :w3.txt 
            if ( ScanConstants.DEBUG )
                DumpInvertedList( destDir + docID + "_w3.txt", w3 );

            // 7. create w4 = entry[] where blanks are taken out and put into the newly 
            //  created array. There will be blanks.
            //  foreach entry in w3
            //  {   // trim off the trailing 's
            //      if ( e.wordend = ' endswithappostrophesayable )
            //      {  e.wordend = e.wordend - 2
            //         e.word =  word - last char
            //      }
            //      if ( !e.isstopword )
            //      {   if !empty (e.word)
            //      { w4.add( e ) }
            // } }
            List<InvertedEntry> w4 = new List<InvertedEntry>();
            this.SignificantEntryList( w3, w4 );
            _status.SetProgress( 0.95f ); // 95%

            // 8. write w4 = :w4.txt
            if ( ScanConstants.DEBUG )
                DumpInvertedList( destDir + docID + "_w4.txt", w4 );
            // sort, then dump the sorted version
            this.SortInvertedList( w4 );
            if ( ScanConstants.DEBUG )
                DumpInvertedList( destDir + docID + "_w4sort.txt", w4 );

            // 9. create w5 = entry[] that is w4 sorted alphabetically, disregarding funky ' and punctuation.
            // foreach i in w4
            // {
            //  if ( w5[i].word == w5[i-1].word ) 
            //   { w5[i-1].merge_pagelist( w5[i].pagelist )
            //     ++ w5[i-1].frequency
            //   }
            //   else
            //   { w5.add( w5[i].word )
            //     // it's unique, add it. merging not necessary
            //     new( w5[i] )        w5.add(uniqueValue)
            //   }
            // }
            List<InvertedEntry> w5 = new List<InvertedEntry>();
            // MergeInvertedList only combines neighbours, so it must run after the sort above.
            this.MergeInvertedList( w4, w5 );

            // 10. write w5 = :w5.txt
            if ( ScanConstants.DEBUG )
                DumpInvertedList( destDir + docID + "_w5.txt", w5 );

            // 11. create w6 = object[] to hold word and count
            // foreach w in w5
            // {if count = 0
            //  { if capstartedword( w )
            //    {
            //      if ( !isngram( w ))
            //      {
            //          if ( !isbiblevnumber( w )
            //          {
            //              if ( ! has been tagged as 1
            //              {
            //                  if noun
            //                  { putin( w, 1 ) }
            //      } } } }
            // }
            List<InvertedEntry> w6 = new List<InvertedEntry>();
            this.ScrubInvertedList( w5, w6 );
            if ( ScanConstants.DEBUG )
                DumpInvertedList( destDir + docID + "_w6.txt", w6 );

            // free ram
            w2.Clear();
            w2 = null;
            w3.Clear();
            w3 = null;
            w4.Clear();
            w4 = null;
            w5.Clear();
            w5 = null;
            return w6;
        }

        /******************************************************
         * HERE IS WHERE THE REAL WORK IS DONE
         * modifies input to be a string that can be fed into an array
         * splitter and returns an array of inverted entries, where
         * each entry is the word, including punctuation and a record of
         * where in the doc it was found.
         ******************************************************/
        public void ScrubInvertedList( List<InvertedEntry> inputList, List<InvertedEntry> outputList )
        {
            // Keeps, in input order, only entries that pass every filter below; accepted entries
            // are added as they are. Words here are non-empty, because MergeInvertedList outputs
            // only non-empty words, so Word[0] cannot go out of range.
            Hashtable commonPhrases = ListManager.GetInstance().CommonPhrases;
            // If the first letter is anything but an already accepted approved Capital letter, then the entry gets thrown away at this point.
            // If the entry doesn't conform to each and every part of speech expectation, then it gets thrown away for lack of conformity.
            // If the word or word root is on the common words list, then it gets thrown away.

            foreach ( InvertedEntry entry in inputList )
            {
                // first letter test
                if ( !Char.IsLetter( entry.Word[ 0 ] ) )
                    continue;

                // common word list test
                if ( commonPhrases.ContainsKey( entry.Word.ToLower() ) )
                    continue;

                // Joined names and "of" phrases skip the noun test; single words must pass
                // ListManager.IsNoun.
                if ( !entry.IsPhrase )
                {
                    if ( !ListManager.IsNoun( entry.Word ) )
                        continue;
                }

                int throwaway = 0;
                if ( Int32.TryParse( entry.Word, out throwaway ) )
                    continue;

                if ( entry.Word.Length == 1 && Char.IsLower( entry.Word[ 0 ] ) )
                    continue;

                // As to single letter capitals, if the capital is a stopword it will never be indexed no matter how many times it occurs in the book.
                // But if the capital letter was not a stopword, then we need to know how many times it occurred in the book. If it occurred more than once 
                // it would get passed on to index create. If it was a single capital letter which was not a stopword and only occurred once in the book, we 
                // don't want to pass it on, it would generate unneeded processing. If it wasn't a stopword and was a single capital letter and occurred more 
                // than once in the book, then it needs to pass along.
                if ( entry.Word.Length == 1 && entry.Frequency < 2 )
                    continue;



                // PartOfSpeech is matched against the lowercased word.
                if (ListManager.GetInstance().PartOfSpeech.ContainsKey( entry.Word.ToLower() ))
                    continue;

                // at this point, word is strong, so no scrubbing is done
                outputList.Add( entry );

            } // foreach

        }


        // consolodates list by adding pagelist together for common entries
        public void MergeInvertedList( List<InvertedEntry> inputList, List<InvertedEntry> outputList )
        {
            // Starting from NULLENTRY makes the first real entry open a new group. An entry is
            // only written out when its word is non-empty.
            InvertedEntry tempEntry = InvertedEntry.NULLENTRY;

            foreach ( InvertedEntry entry in inputList )
            {
                // first check
                if ( !entry.Word.ToLower().Equals( tempEntry.Word.ToLower() ) )
                {
                    // first entry, save it away, or copy it for last iteration
                    if ( !String.IsNullOrEmpty( tempEntry.Word ) )
                        outputList.Add( tempEntry );

                    tempEntry = InvertedEntry.FromInvertedEntry( entry );
                }
                else
                {
                    // merge
                    tempEntry.MergePageList( entry.PageList );
                    tempEntry.Frequency = tempEntry.Frequency + entry.Frequency;
                }
            }

            // save the last entry
            if ( !String.IsNullOrEmpty( tempEntry.Word ) )
                outputList.Add( tempEntry );
        }

        // remove entries from the inverted list that aren't useful
        // 1. stop words 
        // 2. entries with no word
        // 3. entries with empty word
        public void SignificantEntryList( List<InvertedEntry> inputList, List<InvertedEntry> output )
        {
            // Null entries and null words are rejected before Trim or ToLower touch the word.
            // Whitespace-only words are dropped. HiFreqWords is matched lowercased.
            foreach ( InvertedEntry entry in inputList )
            {
                if ( entry == null )
                {
                    continue;
                }

                if ( null == entry.Word )
                    continue;

                if ( entry.IsStopWord )
                    continue;

                if ( String.IsNullOrEmpty( entry.Word.Trim() ) )
                    continue;

                // remove it from the word list if it's a common word
                if ( ListManager.GetInstance().HiFreqWords.ContainsKey(entry.Word.ToLower()) )
                    continue;

                output.Add( entry );
            }
        }


        // looks at list of known people, and removes from entries that
        // were potentially SMuch P'smith". Our "smallest code you can write" attitude
        // might make the algorithm "creat potentiall smuch P'smith" into
        // potentialSmuch:ne. We do it once on the unprocessed document, then tehre's
        // another redundant call, passing in the final index.
        public void BuildPeopleList( List<WordCountPair> inputList, List<WordCountPair> people )
        {
            // Keeps two kinds of entries: '@' entries whose first name fragment is a known first
            // name, and capitalised words that are themselves a known first name. Matching is done
            // lowercased, and counts carry over.
            foreach ( WordCountPair pair in inputList )
            {
                // Empty words are skipped before StartsWith and Word[0] read them.
                if ( pair.Word.Length < 1 )
                {
                    continue;
                }

                // a person entry...
                if ( pair.Word.StartsWith( "@" ) )
                {
                    // add a fragment of the person's name, without the '@' signs
                    // add whole thing, along with frequency
                    string[] nameFrags = pair.Word.Substring( 1 ).Split( new char[] { ' ' } );
                    // For "@Anna Karenina", "anna" is looked up.
                    string w = nameFrags[ 0 ].ToLower();
                    if ( ListManager.GetInstance().FirstNames.ContainsKey( w ) )
                    {
                        people.Add( new WordCountPair( pair.Word, pair.Count ) );
                    }

                    continue;
                }

                // nothing much we can do with the rest of the words here, it's all been processed.
                // ignore everything but proper nouns.
                if ( Char.IsUpper( pair.Word[ 0 ] ) )
                {
                    string w = pair.Word.ToLower();
                    if ( ListManager.GetInstance().FirstNames.ContainsKey( w ) )
                    {
                        people.Add( new WordCountPair( pair.Word, pair.Count ) );
                    }
                }
            } // foreach
        }

        //
        // strip off crap that will make entries messy
        private String TrimWord( String w )
        {
            // This one would probably be best:  
            // Truncate the word at the point of a period "." int he middle of a word.
            // This will catch westward. and eastward. It will accommnodate Titus Curb. Period.
            // It will accommodate Mr. Pope.

            w = w.Trim();
            // Removes one trailing "'s" only when the word is longer than 3 characters, so "Tom's"
            // becomes "Tom" and "A's" stays. The ".*" removal needs more than 4 characters.
            if ( w.Length > 3 && w.EndsWith( "'s" ) )
            {
                w = w.Substring( 0, w.Length - 2 );
            }

            if ( w.Length > 4 && w.EndsWith( ".*" ) )
            {
                w = w.Substring( 0, w.Length - 2 );
            }

            return w;
        }

        // 17:3 is not in the stopwords list
        private bool IsBibleVerseNumber( String w )
        {

            try
            {
                int colon = w.IndexOf( ':' );

                // colon not found
                if ( colon < 0 )
                    return false;

                // colon can't be the last character
                if ( colon > w.Length - 2 )
                    return false;

                int n1 = 0, n2 = 0;
                int start = 0;
                int end = colon + 1;

                // strip off leading parens, if any
                if ( w.StartsWith( "(" ) )
                    start = 1;
                if ( w.EndsWith( ")" ) )
                    --colon;


                // For "17:3", colon is 2, so the first part is the 2 characters "17", and the
                // second part, from index 3, is "3". Both parse, so the result is true.
                if ( Int32.TryParse( w.Substring( start, colon ), out n1 )
                     && Int32.TryParse( w.Substring( end ), out n2 ) )
                    return true;
            }
            catch ( Exception )
            {
                // Substring range errors count as "not a verse number".
                return false;
            }
            return false;
        }



        // performs proper noun matches
        // input = w2, 
        // output = w3
        private void ProperNameScan( List<InvertedEntry> w2, List<InvertedEntry> w3 )
        {
            // for each word, 
            int i = 0;
            // Joins runs of capitalised words (ASCII 'A' to 'Z' only) that are neither stop words
            // nor '!' phrases into one entry. A run only starts when at least two more words
            // follow (i < Count - 2). It ends at the first word that fails the test, such as a
            // lowercase word or a "." marker. Absorbed w2 slots are overwritten with NULLENTRY in
            // place, so the caller's w2 changes too.
            while ( i < w2.Count )
            {
                InvertedEntry e = InvertedEntry.FromInvertedEntry( w2[ i ] );
                String theWord = w2[ i ].Word;

                bool entryIsPhrase = false;

                if ( String.IsNullOrEmpty( theWord ) )
                {
                    // move onto next word
                    ++i;
                    continue;
                }

                StringBuilder sb = new StringBuilder();

                sb.Append( theWord );
                //some-how not stop words, but yet upper case
                if ( theWord.Length > 0 &&
                    ( theWord[ 0 ] >= 'A' && theWord[ 0 ] <= 'Z' ) &&
                    !this.IsStopword( theWord ) &&
                    !this.IsPhrase( theWord ) )
                {
                    // Possible proper names.
                    if ( i < w2.Count - 2 )
                    {
                        theWord = w2[ i + 1 ].Word;
                        while ( i < w2.Count - 1 &&
                            theWord.Length > 0 &&
                             ( theWord[ 0 ] >= 'A' && theWord[ 0 ] <= 'Z') &&
                            !this.IsStopword( theWord ) && !this.IsPhrase( theWord ) )
                        {
                            // mark entry for deletion since they will be in new word
                            w2[ i + 1 ] = InvertedEntry.NULLENTRY;
                            sb.Append( " " ).Append( theWord );

                            entryIsPhrase = true;

                            ++i;

                            if ( i >= w2.Count - 1 )
                                break;

                            theWord = w2[ i + 1 ].Word;
                        }
                    }
                }

                e.Word = sb.ToString();
                e.IsPhrase = entryIsPhrase;
                // A joined name never stays a stop word; a single word keeps its flag.
                e.IsStopWord &= !entryIsPhrase;
                // The joined name is stored at the index of the last word of the run, but it
                // carries the first word's page data, because e was copied before the loop. For
                // "New York City" at 4, 5 and 6, w3[6] holds the phrase and w3[4] and w3[5] keep
                // their placeholders.
                w3[ i ] = e;
                ++i;

            } // while
        } // method



        //
        // I'm horrified by this code. It's ugly, messy, and unreadable 
        // but it appears to work and I don't have time to rewrite it
        // in a nicer way.
        // NOTE: WE WILL PROLLY USE THIS FOR ANGEL LIST (ANY WORD OF), 
        // SO ENCAPSULATE LIKE THE OTHERS.
        // input - w1
        // output - w2
        private void PhraseScan_OF( List<InvertedEntry> w1, List<InvertedEntry> w2 )
        {
            // for each word, 
            int i = 0;
            while ( i < w1.Count )
            {
                // Every slot is copied before any rewrite, so entries outside a phrase pass
                // through unchanged. An "of" counts only if it is flagged as a stop word and
                // equals "of" ignoring case.
                w2[ i ] = InvertedEntry.FromInvertedEntry( w1[ i ] );


                // if "of", then see if our word and previous 1 or 2 words are non-stopwords
                // if so, and there is a 3rd word and it's not a stop word, then do the swap
                if ( this.IsStopword( w1[ i ], "of" ) )
                {
                    InvertedEntry nextEntry1, nextEntry2, nextEntry3;

                    // 3 words; without "the" before X, the 2-word form is tried
                    if ( i >= 2 && i < w1.Count - 1 && this.IsStopword( w1[ i - 2 ], "the" ) )// the "of" must be nice and safe in the middle
                    {
                        nextEntry2 = w1[ i - 1 ];
                        nextEntry3 = w1[ i + 1 ];

                        // "the _of_ ": X and Y must not be stop words
                        if ( nextEntry2.IsStopWord == false
                            && nextEntry3.IsStopWord == false )
                        {
                            // duplicate their position in a new entry, modified from what's there.
                            w2[ i - 2 ] = InvertedEntry.NULLENTRY;
                            w2[ i - 1 ] = InvertedEntry.NULLENTRY;
                            w2[ i + 1 ] = InvertedEntry.NULLENTRY;

                            InvertedEntry newEntry = InvertedEntry.FromInvertedEntry( nextEntry2 );
                            newEntry.IsPhrase = true;

                            // The comma placed here is what the output writers split on to form
                            // headword and subentry.
                            if ( MSWORDIDX )
                                newEntry.Word = nextEntry2.Word + " of " + nextEntry3.Word;
                            else
                                newEntry.Word = nextEntry3.Word + ", " + nextEntry2.Word + " of ";

                            w2[ i ] = newEntry;

                            // Y is in the phrase now, so the scan goes on with the word after it
                            i += 1;
                        }
                    }
                    // 2 words
                    else if ( i >= 1 && i < w1.Count - 1 ) // "of" can be 2nd to last - we will use it
                    {
                        nextEntry1 = w1[ i - 1 ];
                        nextEntry2 = w1[ i + 1 ];

                        // For "X of Y" with neither a stop word, the phrase takes X's data and
                        // sits at the "of" position. With MSWORDIDX false, "Writings of Hans"
                        // becomes "Hans, Writings of", as in the 3-word form; with it true, it
                        // stays "Writings of Hans".
                        if ( !nextEntry1.IsStopWord && !nextEntry2.IsStopWord )
                        {
                            w2[ i - 1 ] = InvertedEntry.NULLENTRY;
                            w2[ i + 1 ] = InvertedEntry.NULLENTRY;

                            InvertedEntry newEntry = InvertedEntry.FromInvertedEntry( nextEntry1 );
                            newEntry.IsPhrase = true;

                            if ( MSWORDIDX )
                                newEntry.Word = nextEntry1.Word + " of " + nextEntry2.Word;
                            else
                                newEntry.Word = nextEntry2.Word + ", " + nextEntry1.Word + " of ";


                            w2[ i ] = newEntry;

                            i += 1;
                        }
                    }
                }
                ++i;
            } // while
        }

        private bool IsStopword( string word )
        {
            // A null word counts as a stop word.
            if ( null == word )
                return true;
            return ( ListManager.GetInstance().StopWords.ContainsKey(word.ToLower()) );
        }

        // words marked with a leading '!' are phrases
        private bool IsPhrase( string word )
        {
            return ( word.Length > 1 && word[ 0 ] == '!' );
        }

        // compares an index entry's word to a stopword, including the 
        // fact that the inverted list item might have punctiation
        private bool IsStopword( InvertedEntry entry, string stopword )
        {
            // Needs both the stop-word flag and a case-insensitive text match; entry.Word must be
            // non-null.
            return ( entry.IsStopWord && entry.Word.ToLower().Equals( stopword.ToLower() ) );
        }

        private bool IsHiFreq(string word)
        {
            return (ListManager.GetInstance().HiFreqWords.ContainsKey(word));
        }


        // dev utility
        public void DumpWordCountPairList( String filename, List<WordCountPair> list )
        {
            StringBuilder sb = new StringBuilder();

            foreach ( WordCountPair pair in list )
            {
                sb.Append( pair.Word ).Append( "\t" ).Append( pair.Count ).Append( "\n" );
            }

            File.WriteAllText( filename, sb.ToString() );
        } // method
    }
}
