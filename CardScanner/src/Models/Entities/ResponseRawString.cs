/*
 * Wraps a raw response body in a single string property.
 */
namespace CardScanner.Models.Entities
{
    public class ResponseRawString
    {
        public string RawString { get; set; }
    }
}
