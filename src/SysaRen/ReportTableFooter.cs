namespace LANVELIN
{
    /// <summary>
    /// This class contains all the fields for the footer type in tables
    /// </summary>
    public class ReportTableFooter : ParsedObject
    {
        public string Text;
        public bool Divider;
        public char Alignment;
        public string Format;
        public string Font;

        /// <summary>
        /// Positions 0 to 4 map in order. A short record leaves the later fields at their
        /// empty-value defaults.
        /// </summary>
        public override void SetFields(StringArray values)
        {
            Text        = values[0];
            Divider     = values[1];
            Alignment   = values[2];
            Format      = values[3];
            Font        = values[4];
        }
    }
}
