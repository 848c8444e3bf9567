/* Stand-in for winmm.dll's PlaySound, for 052: plays the WAV file through Debian's sox ("play"), or, where there is
   no sound device, writes it with sox to the file that the environment variable PLAYSOUND_OUT names. */
#include <spawn.h>
#include <stdint.h>
#include <stdlib.h>
#include <sys/wait.h>

extern char **environ;

#define SND_ASYNC 0x1

/* sound: UTF-16 (the caller's CharSet.Unicode). Returns nonzero when it was played (or written). */
int PlaySound(const uint16_t *sound, void *module, unsigned flags)
{
    char path[4096];
    size_t n = 0;
    for (; sound && *sound && n < sizeof path - 4; sound++) {
        unsigned c = *sound;
        if (c < 0x80) path[n++] = c;
        else if (c < 0x800) { path[n++] = 0xC0 | c >> 6; path[n++] = 0x80 | (c & 0x3F); }
        else { path[n++] = 0xE0 | c >> 12; path[n++] = 0x80 | (c >> 6 & 0x3F); path[n++] = 0x80 | (c & 0x3F); }
    }
    path[n] = 0;
    if (!n)
        return 0;
    char *out = getenv("PLAYSOUND_OUT");
    char *play[] = { "play", "-q", path, NULL };
    char *write[] = { "sox", path, out, NULL };
    pid_t pid;
    int status;
    if (posix_spawnp(&pid, out ? "sox" : "play", NULL, NULL, out ? write : play, environ))
        return 0;
    if (flags & SND_ASYNC)
        return 1;
    if (waitpid(pid, &status, 0) < 0)
        return 1;
    return WIFEXITED(status) && WEXITSTATUS(status) == 0;
}
