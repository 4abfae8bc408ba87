/* Stand-in for PlaySound of CoreDll.DLL, Windows CE's system library, and for the sound device
   behind it; neither is on this host. The project's build compiles it with gcc into a shared
   object named CoreDll.DLL beside WhackAMonty.exe. Sound.Play hands it an in-memory WAV clip: the
   clip's length is read from its RIFF header and, when the environment variable WAM_SOUND_OUT
   names a file, the clip is written there in place of being played. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

int PlaySound(const void *sound, void *module, int flags)
{
    const unsigned char *clip = sound;
    const char *out = getenv("WAM_SOUND_OUT");
    unsigned long length;
    FILE *file;

    (void)module;
    (void)flags;
    if (clip == NULL || memcmp(clip, "RIFF", 4) != 0)
    {
        return 0;
    }
    /* The RIFF chunk size, little-endian, counts the bytes that follow its first eight. */
    length = 8 + (clip[4] | clip[5] << 8 | clip[6] << 16 | (unsigned long)clip[7] << 24);
    if (out != NULL && (file = fopen(out, "wb")) != NULL)
    {
        fwrite(clip, 1, length, file);
        fclose(file);
    }
    return 1;
}
