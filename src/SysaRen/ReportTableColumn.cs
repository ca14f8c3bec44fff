/*
 * Fills a report table column description from one delimited record, reading each field at a fixed
 * position and converting it through StringValue's implicit operators.
 */
namespace LANVELIN
{
    /// <summary>
    /// This class contains all the fields for the column type in tables
    /// </summary>
    public class ReportTableColumn : ParsedObject
    {
        public string Title;
        public string Type;
        public int Width;
        public bool Autosized;
        public bool Resizable;
        public int Image;
        public bool Sortable;
        public bool Visible;
        public int MinWidth;
        public char Alignment;
        public string Tooltip;
        public string Format;
        public string Font;

        public override void SetFields(StringArray values)
        {
            // Field order is positional, so a record with fewer than 13 pieces leaves the trailing
            // fields at their defaults (empty string, 0, false, '\0'), and a non-numeric Width
            // such as "abc" becomes 0.
            Title       = values[0];
            Type        = values[1];
            Width       = values[2];
            Autosized   = values[3];
            Resizable   = values[4];
            Image       = values[5];
            Sortable    = values[6];
            Visible     = values[7];
            MinWidth    = values[8];
            Alignment   = values[9];
            Tooltip     = values[10];
            Format      = values[11];
            Font        = values[12];
        }
    }
}
