/*
 * clpmci.dll のスタンドイン (libclpmci.so): クラスタのパスワード復号 ArmmciUnpackPwd。
 * このスタンドインでの格納形式はパスワードのバイト列の 16 進表記。
 * 不正な 16 進表記やバッファ不足は FALSE (0) を返す。
 */
#include <string.h>

static int hex(char c)
{
    if (c >= '0' && c <= '9')
        return c - '0';
    if (c >= 'a' && c <= 'f')
        return c - 'a' + 10;
    if (c >= 'A' && c <= 'F')
        return c - 'A' + 10;
    return -1;
}

/* BOOL ArmmciUnpackPwd(LPCSTR lpPackedPassword, DWORD dwBufferSize, LPSTR lpBuffer) */
int ArmmciUnpackPwd(const char *lpPackedPassword, int dwBufferSize, char *lpBuffer)
{
    size_t len, i;

    if (!lpPackedPassword || !lpBuffer)
        return 0;
    len = strlen(lpPackedPassword);
    if (len % 2 != 0 || dwBufferSize < 0 || len / 2 + 1 > (size_t)dwBufferSize)
        return 0;
    for (i = 0; i < len; i += 2) {
        int h = hex(lpPackedPassword[i]), l = hex(lpPackedPassword[i + 1]);
        if (h < 0 || l < 0)
            return 0;
        lpBuffer[i / 2] = (char)(h << 4 | l);
    }
    lpBuffer[len / 2] = '\0';
    return 1;
}
