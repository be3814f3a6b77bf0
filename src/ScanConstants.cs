using System;

namespace Riptide.Common
{
    public class ScanConstants
    {
        // when true, each stage of the scan writes its dump file
        public const bool DEBUG = false;

        // the delimiters that split page text into words
        public static readonly char[] BASICDELIMITERS = { ' ', '\t' };
    }
}
