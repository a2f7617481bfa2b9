/* Stand-in for the Windows API calls the program imports (user32, kernel32, shell32, advapi32). */
int GetCurrentThreadId(void) { return 1; }
