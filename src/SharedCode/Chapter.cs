/*
 * Holds one table-of-contents entry read from an NCX navPoint, with optional class and label
 * colours.
 */
namespace SharedCode
{
    public class Chapter
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Src { get; set; }
        public string ClassName { get; set; }
        public string LabelColor { get; set; }
        public string TextColor { get; set; }
    }

}
