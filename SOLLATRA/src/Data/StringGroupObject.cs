/*
 * A list of strings with a header text and an expanded flag, both set at construction.
 */
using System.Collections.ObjectModel;

namespace SOLLATRA.Data
{
    class StringGroupObject : Collection<string>
    {
        public string Header;
        public bool IsExpanded;

        public StringGroupObject(string header, bool isExpanded)
        {
            this.Header = header;
            this.IsExpanded = isExpanded;
        }
    }
}
