// Part of the stand-in for the club's server: the pictures data.json names by a path of this server (/images/...),
// such as the club's default cover and a member's own cover photo.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Stubs.Server
{
    /// <summary>/images/{name}: a plain picture; <see cref="Call.Absolute"/> gives a reply the picture's full address.</summary>
    public static class ImagesApi
    {
        public static void Map(Routes routes)
        {
            routes.App.MapGet("/images/{name}", (string name) => Results.File(Picture(name), "image/bmp", name));
        }

        /// <summary>A 16x9 BMP of one colour, chosen by the name.</summary>
        static byte[] Picture(string name)
        {
            const int width = 16, height = 9, size = 54 + width * height * 3;
            var colour = (uint)name.GetHashCode() & 0xFFFFFF;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((byte)'B'); writer.Write((byte)'M'); writer.Write(size); writer.Write(0); writer.Write(54);
            writer.Write(40); writer.Write(width); writer.Write(height); writer.Write((short)1); writer.Write((short)24);
            writer.Write(0); writer.Write(width * height * 3); writer.Write(2835); writer.Write(2835); writer.Write(0); writer.Write(0);
            for (var i = 0; i < width * height; i++)
            {
                writer.Write((byte)colour); writer.Write((byte)(colour >> 8)); writer.Write((byte)(colour >> 16));
            }
            return stream.ToArray();
        }
    }
}
