/*
 * Copies marshalable values between managed objects and flat byte arrays by staging them in
 * unmanaged heap memory. Each conversion allocates a temporary block, marshals into or out of it,
 * copies the bytes across, then frees the block in a finally, so no state is kept between calls.
 * Errors are swallowed rather than thrown.
 */
using System;
using System.Runtime.InteropServices;


namespace EVRIVIK.StdLib.Formatting
{
    public class MemoryMapper
    {
        // empty constructor
        public MemoryMapper()
        {
        }

        // Destructor
        ~MemoryMapper()
        {
        }

        public int GetClassSize<T>(ref T classIn)
        {
            return Marshal.SizeOf(classIn);
        }

        public bool ConvertBytesToClass<T>(byte[] bytesIn, ref T classOut) 
        {
            IntPtr pIn = IntPtr.Zero;
            try
            {   
                // A buffer shorter than T would be read past its end.
                if (bytesIn.Length < Marshal.SizeOf(typeof(T)))
                    return false;
                pIn = Marshal.AllocHGlobal(bytesIn.Length);
                Marshal.Copy(bytesIn, 0, pIn, bytesIn.Length);
                // Only assigned after a successful copy, so on failure classOut keeps the caller's
                // value.
                classOut = (T)Marshal.PtrToStructure(pIn, typeof(T));
            }
            catch (Exception) // eat all exceptions, we don't care what they are
            {
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(pIn);
            }

            return true;
        }

        public void ConvertClassToBytes<T>(ref byte[] bytesOut, T classIn)
        {
            IntPtr pIn = IntPtr.Zero;
            try
            {
                pIn = Marshal.AllocHGlobal(Marshal.SizeOf(classIn));
                // Passing false is right because the freshly allocated block holds no earlier
                // structure whose references would need releasing.
                Marshal.StructureToPtr(classIn, pIn, false);
                Marshal.Copy(pIn, bytesOut, 0, Marshal.SizeOf(classIn));
            }
            catch (Exception) // eat all exceptions, we don't care what they are
            {
            }
            finally
            {
                Marshal.FreeHGlobal(pIn);
            }
            
        }

	public byte[] ConvertClassToBytes<T>(T classIn)
	{
		// Sized from the marshaled size, so on a swallowed failure the caller still gets a
		// zero-filled array of that length.
		byte[] bytesOut = new byte[Marshal.SizeOf(classIn)];
		IntPtr pIn = IntPtr.Zero;
		try
		{
		    pIn = Marshal.AllocHGlobal(Marshal.SizeOf(classIn));
		    Marshal.StructureToPtr(classIn, pIn, false);
		    Marshal.Copy(pIn, bytesOut, 0, Marshal.SizeOf(classIn));
		    return bytesOut;
		}
		catch (Exception) // eat all exceptions, we don't care what they are
		{
		}
		finally
		{
		    Marshal.FreeHGlobal(pIn);
		}
		return bytesOut;
	}

    }
}
