/* Stand-in for Windows' user32.dll, which Mono lacks: GetSystemMetrics answers the indices that the
   material control asks with a 96-dpi Windows desktop's values. Mono loads it as libuser32.so. */
int GetSystemMetrics(int index)
{
    switch (index)
    {
    case 2:  return 17;   /* SM_CXVSCROLL: vertical scroll bar width */
    case 38: return 75;   /* SM_CXICONSPACING: icon spacing */
    case 49: return 16;   /* SM_CXSMICON: small icon width */
    default: return 0;
    }
}
