// Stand-in for the vendor API of a hardware protection key (Aladdin.HASP), a device that can't be
// had here. No key is attached: Encrypt and Decrypt leave the buffer as it is and always answer
// that no key was found. This is a licence check: nothing makes this stand-in answer StatusOk.

namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk,
        HaspNotFound
    }

    public class HaspFeature
    {
        public HaspFeature(int featureId)
        {
            FeatureId = featureId;
        }

        public int FeatureId { get; }
    }

    public class Hasp
    {
        public Hasp(HaspFeature feature)
        {
            Feature = feature;
        }

        public HaspFeature Feature { get; }

        public HaspStatus Encrypt(byte[] data)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Decrypt(byte[] data)
        {
            return HaspStatus.HaspNotFound;
        }
    }
}
