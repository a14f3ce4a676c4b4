/*
 * Plain model holding three settable integer counts with untreated-prefixed names.
 */
namespace SybeTec.Code.Models
{
    public class StateSynchItem
    {
        public int untreatedlm  { get; set; }

        public int untreatedwo { get; set; }

        public int untreatedawo { get; set; }
    }
}
