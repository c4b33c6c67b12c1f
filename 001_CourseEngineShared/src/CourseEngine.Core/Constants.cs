/*
 * Gathers fixed values shared across the engine: a name prefix, three capability ids, a three-step
 * competency scale and a lookup of named strings.
 */
using System.Collections.Generic;

namespace CourseEngine.Core
{
    public static class Constants
    {
        public const string SHUFFLE_PREFIX = "shuffle-";

        public static class Capabilities
        {
            public const string MKTS1_ID = "mkts1";
            public const string MKTS2_ID = "mkts2";
            public const string MKTS3_ID = "mkts3";
        }

        public enum Competency
        {
            NotStudied = 0,
            Learning = 1,
            Mastered = 2
        }

        public static class ResourceManager
        {
            static readonly Dictionary<string, string> _strings = new Dictionary<string, string>
            {
                { "NOTES_HTML_STYLE", "<style>body { font-family: -apple-system, Helvetica; font-size: 14px; }</style>" }
            };

            public static string GetString(string name)
            {
                // A name that is not in the table gives null, so callers must handle a missing
                // entry; the table holds just the notes HTML style block.
                return _strings.TryGetValue(name, out var value) ? value : null;
            }
        }
    }
}
