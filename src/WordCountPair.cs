/*
 * A word paired with a count, the form BuildPeopleList and its dump take.
 */
using System;

namespace Riptide.Common
{
    public class WordCountPair
    {
        public String Word;
        public int Count;

        public WordCountPair( String word, int count )
        {
            Word = word;
            Count = count;
        }
    }
}
