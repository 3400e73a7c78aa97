/*
 * Stand-in for Windows' netapi32, which is not on this machine. It holds only the two functions
 * that src/Credential.cs calls, answered from this machine: NetWkstaUserGetInfo at level 1 gives
 * the OS account that runs the process as user, the host name as logon domain and logon server,
 * and no other domains; NetApiBufferFree frees what it allocated.
 */
#include <iconv.h>
#include <pwd.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define NERR_Success 0
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_INVALID_LEVEL 124

/* WKSTA_USER_INFO_1: four UTF-16 strings, in the order of the struct in Credential.cs */
typedef struct
{
    uint16_t *wkui1_username;
    uint16_t *wkui1_logon_domain;
    uint16_t *wkui1_oth_domains;
    uint16_t *wkui1_logon_server;
} WKSTA_USER_INFO_1;

/* Converts UTF-8 text to UTF-16 at dest with cd, where dest holds room for strlen(text) + 1 units;
   returns the unit after the terminating zero. */
static uint16_t *to_utf16(iconv_t cd, const char *text, uint16_t *dest)
{
    char *in = (char *)text, *out = (char *)dest;
    size_t inLeft = strlen(text), outLeft = inLeft * sizeof(uint16_t);

    iconv(cd, &in, &inLeft, &out, &outLeft);
    dest = (uint16_t *)out;
    *dest = 0;
    return dest + 1;
}

int NetWkstaUserGetInfo(const char *reserved, int level, void **bufptr)
{
    char host[256] = "";
    struct passwd *pw = getpwuid(geteuid());
    const char *user = pw != NULL ? pw->pw_name : "";

    (void)reserved;
    *bufptr = NULL;
    if (level != 1)
    {
        return ERROR_INVALID_LEVEL;
    }
    gethostname(host, sizeof(host) - 1);

    /* One allocation: the struct, then its strings */
    WKSTA_USER_INFO_1 *info = malloc(sizeof(WKSTA_USER_INFO_1) + (strlen(user) + 2 * strlen(host) + 4) * sizeof(uint16_t));
    if (info == NULL)
    {
        return ERROR_NOT_ENOUGH_MEMORY;
    }
    iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
    info->wkui1_username = (uint16_t *)(info + 1);
    info->wkui1_logon_domain = to_utf16(cd, user, info->wkui1_username);
    info->wkui1_logon_server = to_utf16(cd, host, info->wkui1_logon_domain);
    info->wkui1_oth_domains = to_utf16(cd, host, info->wkui1_logon_server);
    iconv_close(cd);
    info->wkui1_oth_domains[0] = 0;
    *bufptr = info;
    return NERR_Success;
}

unsigned int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return NERR_Success;
}
