/*
 * Declares one method for objects that fill themselves from a BReader.
 */
namespace live2d
{
    public interface ISerializableV2 
    {
        void readV2( BReader br);
    }
}
