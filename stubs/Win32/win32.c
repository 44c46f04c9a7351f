/* Stand-in for the Windows user32/kernel32 calls that plug-ins make through P/Invoke (thread id, window hooks, window
   lookups). Mono finds it as libuser32.so / libkernel32.so beside the calling assembly (mapped by the assembly's .dll.config). Under Mono's
   WinForms there is no Win32 window manager: a hook is registered but never called, window queries find nothing. */
#include <unistd.h>
#include <sys/syscall.h>
#include <stdint.h>

/* GetCurrentThreadId: the calling thread's id. */
int GetCurrentThreadId(void) { return (int)syscall(SYS_gettid); }

/* SetWindowsHookEx: a handle naming the hook (type and thread); no Win32 message loop here calls it. */
intptr_t SetWindowsHookExW(int idHook, void *proc, void *module, int threadId) { return proc == 0 ? 0 : ((intptr_t)idHook << 32) | (uint32_t)threadId; }
intptr_t SetWindowsHookEx(int idHook, void *proc, void *module, int threadId) { return SetWindowsHookExW(idHook, proc, module, threadId); }
int UnhookWindowsHookEx(intptr_t hook) { return hook != 0; }
intptr_t CallNextHookEx(intptr_t hook, int code, intptr_t wparam, intptr_t lparam) { return 0; }

/* Window relations: no Win32 windows exist, so none has a parent or a captured/focused predecessor. */
intptr_t GetParent(intptr_t hwnd) { return 0; }
intptr_t SetCapture(intptr_t hwnd) { return 0; }
intptr_t SetFocus(intptr_t hwnd) { return 0; }
