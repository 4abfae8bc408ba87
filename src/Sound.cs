using System;
using System.IO;
using System.Runtime.InteropServices;

namespace WAMTest1
{
 /// <summary>
 /// Wraps one in-memory sound clip and plays it through the PlaySound export of CoreDll.
 /// </summary>
 public  class Sound
  {
    // If you want to do async or other such shennanigans they can be found here...
    //http://msdn.microsoft.com/library/en-us/multimed/htm/_win32_playsound.asp

    [DllImport("CoreDll.DLL", SetLastError=true, EntryPoint="PlaySound")]
    static extern int WCE_PlaySoundBytes( byte [] szSound, IntPtr hMod, int flags);

    /// <summary>
    /// Values passed straight to PlaySound, so they must match the native flag constants bit for
    /// bit.
    /// </summary>
    enum Flags
    {
        SND_SYNC=0x0000 /* play synchronously (default) */,
        SND_ASYNC=0x0001 /* play asynchronously */,
        SND_NODEFAULT=0x0002 /* silence (!default) if sound not found */,
        SND_MEMORY=0x0004 /* pszSound points to a memory file */,
        SND_LOOP=0x0008 /* loop the sound until next sndPlaySound */,
        SND_NOSTOP=0x0010 /* don't stop any currently playing sound */,
        SND_NOWAIT=0x00002000 /* don't wait if the driver is busy */,
        SND_ALIAS=0x00010000 /* name is a registry alias */,
        SND_ALIAS_ID=0x00110000 /* alias is a predefined ID */,
        SND_FILENAME=0x00020000 /* name is file name */,
        SND_RESOURCE=0x00040004     /* name is resource name or atom */,
    }

    /// <summary>
    /// Kept for the object's lifetime because an asynchronous in-memory play reads this buffer
    /// after Play returns.
    /// </summary>
    private  byte[] soundBytes;
    /// <summary>
    /// Pins soundBytes, so the garbage collector cannot move it while an asynchronous play reads it.
    /// </summary>
    private  GCHandle soundHandle;
    /// <summary>
    /// Global switch shared by every Sound instance; when false, Play does nothing.
    /// </summary>
    public static bool Enabled = true;

    public  Sound(Stream soundStream)

    {
        // The whole stream is copied up front, so the stream can be closed after construction.
        soundBytes = new byte[soundStream.Length];
        soundStream.Read(soundBytes, 0, (int) soundStream.Length);
        soundHandle = GCHandle.Alloc(soundBytes, GCHandleType.Pinned);
    }

    ~Sound()
    {
        if (soundHandle.IsAllocated)
        {
            soundHandle.Free();
        }
    }

    /// <summary>
    /// Returns at once (SND_ASYNC) and does not cut off a sound that is already playing
    /// (SND_NOSTOP).
    /// </summary>
    public  void Play()
    {
        if(Enabled)
        {
            // To play sound from assembly resource
            WCE_PlaySoundBytes(soundBytes, IntPtr.Zero, (int) (Flags.SND_NOSTOP | Flags.SND_MEMORY | Flags.SND_ASYNC));
        }
    }

  }
}
