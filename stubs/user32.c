/*
 * 代役: Windows の user32.dll（GetScrollInfo のみ）。
 * Mono のテキストボックスには Win32 のスクロールバーが無く、問い合わせる先が無いため、
 * FALSE を返して SCROLLINFO を渡されたままにする（Windows でスクロールバーの無いボックスと同じ扱い）。
 * ScrollDetectTextBox.IsScrolledToBottom() から呼ばれる。LD_LIBRARY_PATH で libuser32.so として読まれる。
 */

int GetScrollInfo(void *hwnd, int nBar, void *lpsi)
{
    return 0;
}
