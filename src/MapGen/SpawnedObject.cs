/*
 * Plain record of one placed object: its spawn type, numeric Id, X/Y/Z position, R and S.
 */
namespace CoreUtil.MapGen
{
    public class SpawnedObject
    {
        public SpawnType Type;
        public uint Id;

        public float X, Y, Z;

        public float R;
        public float S;
    }
}
