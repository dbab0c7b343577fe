using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Resurrection;

namespace Zombimod
{
    /// <summary>
    /// Data shipped inside the mod's assembly (src/Data, embedded under the file names).
    /// </summary>
    public static class Embeddedjsons
    {
        /// <summary>
        /// Gunsmith bench catalogue. GunsmithMenu reads its categories by reflection.
        /// </summary>
        public static GunsmithDatas GunsmithDatas { get; } = Load<GunsmithDatas>("Gunsmith.json");

        /// <summary>
        /// Reads one of the embedded JSON files; the helper's animal and tattoo catalogues come
        /// from here too.
        /// </summary>
        internal static T Load<T>(string name)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            using (StreamReader reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }
    }
}
