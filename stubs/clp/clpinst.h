/*
 * clpxml / clprdcomu スタンドイン共通: インストールパス (= この .so を置いた bin/ の親フォルダ) を求める
 */
#ifndef CLPINST_H
#define CLPINST_H

#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* sym: この .so 内の関数。buf にインストールパスを書く */
static void clp_install_path(void *sym, char *buf, size_t len)
{
    Dl_info info;
    char so[PATH_MAX];

    if (!dladdr(sym, &info) || !info.dli_fname || !realpath(info.dli_fname, so)) {
        snprintf(buf, len, ".");
        return;
    }
    snprintf(buf, len, "%s", dirname(dirname(so)));
}

#endif
