using System;
using System.Collections;
using System.IO;

namespace Riptide.Common
{
    /// <summary>
    /// The word lists of the scan, read on first use from the Lists folder beside this library.
    /// Keys are lowercase.
    /// </summary>
    public class ListManager
    {
        private static ListManager _instance;
        private Hashtable nouns = Load( "Nouns.txt" );

        public Hashtable StopWords = Load( "StopWords.txt" );
        // with their final period: "mr."
        public Hashtable Abbreviations = Load( "Abbreviations.txt" );
        // char keys: the punctuation stripped from a word's ends
        public Hashtable SplitChars = new Hashtable();
        public Hashtable CommonPhrases = Load( "CommonPhrases.txt" );
        // words that are not nouns: verbs, adjectives, adverbs
        public Hashtable PartOfSpeech = Load( "PartOfSpeech.txt" );
        public Hashtable HiFreqWords = Load( "HiFreqWords.txt" );
        public Hashtable FirstNames = Load( "FirstNames.txt" );

        public static ListManager GetInstance()
        {
            if ( _instance == null )
                _instance = new ListManager();
            return _instance;
        }

        public ListManager()
        {
            foreach ( String c in Load( "SplitChars.txt" ).Keys )
                SplitChars[ c[ 0 ] ] = c[ 0 ];
        }

        // a proper noun, or a word on the noun list
        public static bool IsNoun( String word )
        {
            return Char.IsUpper( word[ 0 ] ) || GetInstance().nouns.ContainsKey( word.ToLower() );
        }

        private static Hashtable Load( String listName )
        {
            // CodeBase, not Location: a shadow-copied library is read from its original folder
            String dir = Path.GetDirectoryName( new Uri( typeof( ListManager ).Assembly.CodeBase ).LocalPath );
            Hashtable list = new Hashtable();
            foreach ( String line in File.ReadAllLines( Path.Combine( dir, "Lists", listName ) ) )
            {
                String entry = line.Trim().ToLower();
                if ( entry.Length > 0 )
                    list[ entry ] = entry;
            }
            return list;
        }
    }
}
