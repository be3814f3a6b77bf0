/*
 * An index word with its frequency, its stop-word and phrase flags and the pages it occurs on.
 * Page lists only grow by appending, so repeats and order are kept until GetSortedPageListString
 * sorts them and drops repeats for output.
 */
using System;
using System.Collections.Generic;

namespace Riptide.Common
{
    /// <summary>
    /// One word of the inverted list, with the pages it was seen on.
    /// </summary>
    public class InvertedEntry
    {
        // blanks the slots of words that were folded into another entry
        public static readonly InvertedEntry NULLENTRY = new InvertedEntry() { Word = "" };

        public String Word;
        public int Frequency;
        public bool IsStopWord;
        public bool IsPhrase;
        public List<int> PageList = new List<int>();

        public InvertedEntry()
        {
        }

        public InvertedEntry( String word, int frequency, int page, bool isStopWord )
        {
            Word = word;
            Frequency = frequency;
            IsStopWord = isStopWord;
            PageList.Add( page );
        }

        public static InvertedEntry FromInvertedEntry( InvertedEntry e )
        {
            InvertedEntry copy = new InvertedEntry();
            copy.Word = e.Word;
            copy.Frequency = e.Frequency;
            copy.IsStopWord = e.IsStopWord;
            copy.IsPhrase = e.IsPhrase;
            // Appending into the copy's own new list keeps the two entries from sharing one
            // PageList.
            copy.MergePageList( e.PageList );
            return copy;
        }

        public void MergePageList( List<int> pages )
        {
            PageList.AddRange( pages );
        }

        public String GetPageListString()
        {
            // Insertion order with repeats: pages 3, 1, 3 give "3, 1, 3".
            return String.Join( ", ", PageList );
        }

        // ascending, each page once
        public String GetSortedPageListString()
        {
            // Keys sort ascending, and assigning through the indexer overwrites a repeat instead
            // of throwing, so pages 3, 1, 3 give "1, 3".
            SortedList<int, int> pages = new SortedList<int, int>();
            foreach ( int page in PageList )
                pages[ page ] = page;
            return String.Join( ", ", pages.Keys );
        }
    }
}
