/*
 * SQLite table row keyed by URL that stores an ETag with request and response text.
 */
using SQLite;

namespace App.Platform.Database
{
    [Table(nameof(ETagEntity))]
    public class ETagEntity 
    {
        [PrimaryKey]
        public string Url { get; set; }
        
        public string Etag { get; set; }
        
        public string RequestBlobbed { get; set; }

        public string ResponseBlobbed { get; set; }
    }
}
