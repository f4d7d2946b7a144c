/* Stand-in for the three user32.dll calls GameApplication makes to read the keyboard layout.
   There is no foreground window here: the layout's low word (the language identifier) comes
   from the locale environment, LC_ALL then LANG: fr_FR gives 0x040c, fr_BE 0x080c, else 0x0409. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

void *GetForegroundWindow(void) { return (void *)1; }

int GetWindowThreadProcessId(void *window, int *processId)
{
    if (processId) *processId = 1;
    return 1;
}

void *GetKeyboardLayout(int threadId)
{
    const char *locale = getenv("LC_ALL");
    if (!locale || !*locale) locale = getenv("LANG");
    intptr_t lang = 0x0409;
    if (locale && strncmp(locale, "fr_FR", 5) == 0) lang = 0x040c;
    else if (locale && strncmp(locale, "fr_BE", 5) == 0) lang = 0x080c;
    return (void *)(lang | (lang << 16));
}
