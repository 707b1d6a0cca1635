using System;
using EVRIVIK.StdLib.Formatting;
using EVRIVIK.StdLib.LogWriter;

// Puts two numbers into a struct, converts it to bytes and back, and logs what came out.
var mapper = new MemoryMapper();
var point = new Point { X = int.Parse(args[0]), Y = int.Parse(args[1]) };
byte[] bytes = mapper.ConvertClassToBytes(point);
var back = new Point();
mapper.ConvertBytesToClass(bytes, ref back);
LogWriter.WriteEntry($"{mapper.GetClassSize(ref point)} bytes: {BitConverter.ToString(bytes)} -> ({back.X}, {back.Y})");

struct Point
{
    public int X;
    public int Y;
}
