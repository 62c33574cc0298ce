/* Stand-in for libVeldaRex, the native Android/iOS host app that embeds the Unity player.
 * InitNative hands out a handle and keeps no callbacks; every other call prints one flushed line
 * "VeldaRex <Function> <arguments>" on stdout. Strings arrive as UTF-8. */
#include <stdio.h>
#include <stdlib.h>

static const char *s(const char *p) { return p ? p : ""; }

static void line(const char *fn, const char *args)
{
    if (args) printf("VeldaRex %s %s\n", fn, args);
    else printf("VeldaRex %s\n", fn);
    fflush(stdout);
}

void *InitNative(void *sceneID, void *returnToAR)
{
    (void)sceneID; (void)returnToAR;
    return malloc(sizeof(int));
}

void ReleaseNative(void *h) { line("ReleaseNative", NULL); free(h); }

void OnShare(void *h, int sharePlatform, const char *path)
{
    (void)h;
    printf("VeldaRex OnShare %d %s\n", sharePlatform, s(path));
    fflush(stdout);
}

void OnQrCode(void *h, const char *qr) { (void)h; line("OnQrCode", s(qr)); }

void OnClickReturnHomeButton(void *h) { (void)h; line("OnClickReturnHomeButton", NULL); }

void OnClickRedEnvelopes(void *h, const char *id) { (void)h; line("OnClickRedEnvelopes", s(id)); }

void OnCLickListenStory(void *h, const char *cnName) { (void)h; line("OnCLickListenStory", s(cnName)); }

void OnOpenWebview(void *h, int webType)
{
    (void)h;
    printf("VeldaRex OnOpenWebview %d\n", webType);
    fflush(stdout);
}
