// Stand-in for MvvmCross: the text and JSON serializer interfaces.
using System;
using System.IO;

namespace MvvmCross.Base
{
    public interface IMvxTextSerializer
    {
        T DeserializeObject<T>(string inputText);
        string SerializeObject(object toSerialise);
        object DeserializeObject(Type type, string inputText);
    }

    public interface IMvxJsonConverter : IMvxTextSerializer
    {
        T DeserializeObject<T>(Stream stream);
    }
}
