using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
    public partial class MeshZoneExtractor
    {
        private List<ZoneInfo> ExtractZoneInfoBinary()
        {
            // Zone headers stand as text lines between binary sections. Latin-1 maps each byte to
            // one character, so the raw bytes (NUL bytes among them) cannot break the decoding and
            // the header lines match as they do in a text file.
            var text = Encoding.Latin1.GetString(File.ReadAllBytes(_meshFilePath));
            return ExtractZoneInfo(text.Split('\r', '\n'));
        }
    }
}
