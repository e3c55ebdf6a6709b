using System.IO;

/// <summary>
/// An object that can be serialized to a binary buffer that can be sent over the network
/// </summary>
public interface IBinarizable
{
    void binary_write(BinaryWriter bw);
    void binary_read(BinaryReader br);
}
