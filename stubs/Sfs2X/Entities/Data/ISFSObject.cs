// Replacement for the SmartFox 2X client API (Sfs2X): the typed key/value container interface, written for this
// project's callers.
namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        string[] GetKeys();
        int Size();
        void RemoveElement(string key);
        bool IsNull(string key);
        SFSDataWrapper GetData(string key);
        void Put(string key, SFSDataWrapper val);
        void PutNull(string key);

        bool GetBool(string key);
        byte GetByte(string key);
        short GetShort(string key);
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        string GetUtfString(string key);
        bool[] GetBoolArray(string key);
        byte[] GetByteArray(string key);
        short[] GetShortArray(string key);
        int[] GetIntArray(string key);
        long[] GetLongArray(string key);
        float[] GetFloatArray(string key);
        double[] GetDoubleArray(string key);
        string[] GetUtfStringArray(string key);
        ISFSArray GetSFSArray(string key);
        ISFSObject GetSFSObject(string key);

        void PutBool(string key, bool val);
        void PutByte(string key, byte val);
        void PutShort(string key, short val);
        void PutInt(string key, int val);
        void PutLong(string key, long val);
        void PutFloat(string key, float val);
        void PutDouble(string key, double val);
        void PutUtfString(string key, string val);
        void PutBoolArray(string key, bool[] val);
        void PutByteArray(string key, byte[] val);
        void PutShortArray(string key, short[] val);
        void PutIntArray(string key, int[] val);
        void PutLongArray(string key, long[] val);
        void PutFloatArray(string key, float[] val);
        void PutDoubleArray(string key, double[] val);
        void PutUtfStringArray(string key, string[] val);
        void PutSFSArray(string key, ISFSArray val);
        void PutSFSObject(string key, ISFSObject val);

        string GetDump();
        string GetDump(bool format);
        string ToJson();
        string ToTypedJson();
    }
}
