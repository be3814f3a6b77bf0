/*
 * Unit tests of ScanManager's index stages, fed page text or hand-built entries instead of a
 * document. They share the ScanManager singleton with ScanTests, which sets its status object, so
 * the assembly attribute runs the test classes one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Riptide.Common;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Riptide.Common.Tests
{
    public class IndexTests
    {
        private readonly ScanManager manager = ScanManager.GetInstance();

        /// <summary>
        /// Each word gets frequency 1 and its position as its page: the third word is on page 3.
        /// </summary>
        private static List<InvertedEntry> Entries( params String[] words )
        {
            List<InvertedEntry> list = new List<InvertedEntry>();
            for ( int i = 0; i < words.Length; ++i )
                list.Add( new InvertedEntry( words[ i ], 1, i + 1, false ) );
            return list;
        }

        [Fact]
        public void IndexStagesOnPageTextGiveTheIndex()
        {
            List<InvertedEntry> w1 = new List<InvertedEntry>();
            manager.AddToInvertedList( w1, "Hans sailed the river to Rome in 1850.\nTime passed.", 1 );
            manager.AddToInvertedList( w1, "Hans wrote books about Rome.", 2 );

            // The expected index lacks "the", "sailed", "1850" and "Time", so these stages drop
            // them, while lowercase "river" stays.
            List<InvertedEntry> w4 = new List<InvertedEntry>();
            manager.SignificantEntryList( w1, w4 );
            // The merge after the sort turns the two Hans entries into one entry listing pages 1,
            // 2.
            manager.SortInvertedList( w4 );
            List<InvertedEntry> w5 = new List<InvertedEntry>();
            manager.MergeInvertedList( w4, w5 );
            List<InvertedEntry> w6 = new List<InvertedEntry>();
            manager.ScrubInvertedList( w5, w6 );

            String csv = Path.GetTempFileName(), rtf = Path.GetTempFileName();
            manager.OutputCSVIndex( w6, csv );
            manager.OutputRTFIndex( w6, rtf );
            Assert.Equal( "books\t\t2\r\nHans\t\t1, 2\r\nriver\t\t1\r\nRome\t\t1, 2\r\n", File.ReadAllText( csv ) );
            Assert.Equal( "B\n\nbooks, 2\n\nH\n\nHans, 1, 2\n\nR\n\nriver, 1\nRome, 1, 2\n",
                File.ReadAllText( rtf ).Replace( "\r\n", "\n" ) );
        }

        [Fact]
        public void SortIgnoresCaseApostrophesAndReadsACommaAsASpace()
        {
            // Keys drop apostrophes and read commas as spaces: "Han's", "Hans" and "hans" all key
            // "hans", and "han's" wins the lowercase tie; "hans  writings of " precedes "hansel";
            // "oats" precedes "obrien".
            List<InvertedEntry> list = Entries( "Hansel", "O'Brien", "Hans", "Han's", "Hans, Writings of ", "hans", "Oats", "apple" );
            manager.SortInvertedList( list );

            List<String> words = list.ConvertAll( e => e.Word );
            Assert.Equal( new[] { "apple", "Han's" }, words.GetRange( 0, 2 ) );
            // hans and Hans tie on both keys, so a set is compared and their order is ignored.
            Assert.Equal( new[] { "hans", "Hans" }, new SortedSet<String>( words.GetRange( 2, 2 ) ) );
            Assert.Equal( new[] { "Hans, Writings of ", "Hansel", "Oats", "O'Brien" }, words.GetRange( 4, 4 ) );
        }

        [Fact]
        public void AddToInvertedListStripsSplitCharsAndKeepsAbbreviations()
        {
            List<InvertedEntry> list = new List<InvertedEntry>();
            manager.AddToInvertedList( list, "Mr. Smith  (Rome), went.", 4 );

            // Mr. keeps its period, "went." splits into "went" and ".", and every "." entry is a
            // stop word.
            Assert.Equal( new[] { "Mr.", "Smith", ".", "Rome", ".", "went", "." }, list.ConvertAll( e => e.Word ) );
            Assert.Equal( new[] { false, false, true, false, true, false, true }, list.ConvertAll( e => e.IsStopWord ) );
            Assert.All( list, e => Assert.Equal( "4", e.GetPageListString() ) );
        }

        [Fact]
        public void RtfIndexGroupsByLetterWithSubentries()
        {
            List<InvertedEntry> list = Entries( "Adam, Letters of ", "Hans", "Hans, Writings of ", "Hansel" );
            String rtf = Path.GetTempFileName();
            manager.OutputRTFIndex( list, rtf );

            // Adam has no entry of its own, so it gets a heading line and a trimmed "Letters of,
            // 1" subentry; Hans has one, so its subentry keeps the untrimmed text between tabs.
            Assert.Equal( "A\n\nAdam\n\tLetters of, 1\n\nH\n\nHans, 2\n\t Writings of \t3\nHansel, 4\n",
                File.ReadAllText( rtf ).Replace( "\r\n", "\n" ) );
        }

        [Fact]
        public void PeopleListKeepsKnownFirstNames()
        {
            List<WordCountPair> pairs = new List<WordCountPair>();
            pairs.Add( new WordCountPair( "Hans", 3 ) );
            pairs.Add( new WordCountPair( "@Anna Karenina", 2 ) );
            pairs.Add( new WordCountPair( "@Zorba Greek", 2 ) );
            pairs.Add( new WordCountPair( "Zorba", 5 ) );
            pairs.Add( new WordCountPair( "hans", 1 ) );
            pairs.Add( new WordCountPair( "", 1 ) );
            List<WordCountPair> people = new List<WordCountPair>();
            manager.BuildPeopleList( pairs, people );

            String dump = Path.GetTempFileName();
            manager.DumpWordCountPairList( dump, people );
            // Only Hans and @Anna Karenina remain, in input order; both Zorba forms, lowercase
            // hans and the empty word are dropped, and the dump writes word, tab, count and a bare
            // LF.
            Assert.Equal( "Hans\t3\n@Anna Karenina\t2\n", File.ReadAllText( dump ) );
        }
    }
}
