/* Stand-in for user32's FlashWindowEx, used off Windows only: there is no taskbar to flash here.
   It writes what it was asked to stderr and returns 0 (the window was not active before). */
#include <stdint.h>
#include <stdio.h>

typedef struct {
  uint32_t cbSize;
  void *hwnd;
  uint32_t dwFlags;
  uint32_t uCount;
  uint32_t dwTimeout;
} FLASHWINFO;

int FlashWindowEx(FLASHWINFO *pwfi) {
  fprintf(stderr, "FlashWindowEx: dwFlags=%u uCount=%u\n", pwfi->dwFlags, pwfi->uCount);
  return 0;
}
