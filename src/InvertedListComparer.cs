using System;
using System.Collections.Generic;
using System.Text;

namespace Riptide.Common
{
    /// <summary>
    /// Alphabetical, ignoring case, apostrophes and punctuation, with a comma read as a space,
    /// so that "Hans, Writings of" sorts right after "Hans". Ties are broken by the lowercased
    /// word, which keeps equal words next to each other.
    /// </summary>
    public class InvertedListComparer : IComparer<InvertedEntry>
    {
        public int Compare( InvertedEntry x, InvertedEntry y )
        {
            int result = String.CompareOrdinal( SortKey( x.Word ), SortKey( y.Word ) );
            if ( result == 0 )
                result = String.CompareOrdinal( x.Word.ToLowerInvariant(), y.Word.ToLowerInvariant() );
            return result;
        }

        private static String SortKey( String word )
        {
            StringBuilder sb = new StringBuilder();
            foreach ( Char c in word.ToLowerInvariant() )
            {
                if ( c == ',' )
                    sb.Append( ' ' );
                else if ( !Char.IsPunctuation( c ) )
                    sb.Append( c );
            }
            return sb.ToString();
        }
    }
}
