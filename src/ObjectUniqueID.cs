using System.Runtime.Serialization;

namespace TeltaTro.MelsaNex.Interop
{
    //This class defines an extension method for retrieval of unique instance ID's
    static class ObjectUniqueID
    {
        /// <summary>
        /// Shared by the whole domain. It keeps every object it has numbered, so those objects are
        /// never collected.
        /// </summary>
        private static readonly ObjectIDGenerator IDGen = new ObjectIDGenerator();

        //Gets an instance ID

        public static int GetObjectID(this object obj, out bool firstTime)
        {
            return (int)IDGen.GetId(obj, out firstTime);
        }
    }
}
