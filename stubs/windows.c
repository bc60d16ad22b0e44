/* Stand-in for the Windows calls of Main (kernel32 GetConsoleWindow, user32 ShowWindow) on Linux.
   Built by src/SystemControllerClient.csproj as libkernel32.dll.so and libuser32.dll.so.
   There is no console window here: GetConsoleWindow gives a null window and ShowWindow does nothing. */
void *GetConsoleWindow(void) { return 0; }
int ShowWindow(void *hWnd, int nCmdShow) { (void)hWnd; (void)nCmdShow; return 0; }
