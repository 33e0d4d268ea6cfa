// FGSocketBuffer is the byte array of one packet. Every packet class packs its fields into it and
// ends ConvertClassToByte with `return (byte[]) (object) buffer;`, which works only when the buffer
// object is itself a byte[]; so FGSocketBuffer names byte[] for the whole project, and its Pack and
// Extract methods are the extension methods in FGSocketBufferExtensions.
global using FGSocketBuffer = byte[];
