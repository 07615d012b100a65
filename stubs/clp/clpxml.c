/*
 * clpxml.dll のスタンドイン (libclpxml.so): クラスタの設定ファイル読み込みライブラリ。
 * libxml2 で CLPXML_DIR (既定: インストールパスの etc/) の clp.conf と <type>.pol を読み、
 * パス /a/b@x/c (x = 要素 b の name 属性) で値を返す。戻り値は ClpXmlDefine のコード。
 */
#include "clpinst.h"
#include <libxml/parser.h>
#include <libxml/tree.h>
#include <unistd.h>

enum {
    CLP_XMLERR_SUCCESS = 0,
    CLP_XMLERR_NOT_INIT,
    CLP_XMLERR_NOT_LOAD,
    CLP_XMLERR_NOTENOUGH_SIZE,
    CLP_XMLERR_NOTEXIST_PATH,
    CLP_XMLERR_NOTEXIST_VALUE,
    CLP_XMLERR_INVALID_PATH,
    CLP_XMLERR_INVALID_XML,
    CLP_XMLERR_INVALID_HANDLE,
    CLP_XMLERR_INVALID_CONTENTS,
    CLP_XMLERR_OTHER
};
#define CLP_VALUE_LEN 256
#define MAX_POLICY    16
#define MAX_DEPTH     32

static int inited;
static xmlDocPtr conf;
static struct { char type[64]; xmlDocPtr doc; } pols[MAX_POLICY];

/* 読み込み順: clp.conf、次に読み込み済みのポリシー */
static int docs(xmlDocPtr *out)
{
    int n = 0, i;
    if (conf)
        out[n++] = conf;
    for (i = 0; i < MAX_POLICY; i++)
        if (pols[i].doc)
            out[n++] = pols[i].doc;
    return n;
}

static int load(const char *file, xmlDocPtr *doc)
{
    char dir[PATH_MAX], path[PATH_MAX];
    const char *env = getenv("CLPXML_DIR");
    xmlDocPtr d;

    if (env && *env)
        snprintf(dir, sizeof dir, "%s", env);
    else {
        clp_install_path((void *)load, dir, sizeof dir);
        strncat(dir, "/etc", sizeof dir - strlen(dir) - 1);
    }
    snprintf(path, sizeof path, "%s/%s", dir, file);
    if (access(path, R_OK) != 0)
        return CLP_XMLERR_OTHER;
    d = xmlReadFile(path, NULL, XML_PARSE_NOBLANKS | XML_PARSE_NONET);
    if (!d || !xmlDocGetRootElement(d)) {
        xmlFreeDoc(d);
        return CLP_XMLERR_INVALID_XML;
    }
    xmlFreeDoc(*doc);
    *doc = d;
    return CLP_XMLERR_SUCCESS;
}

/* パスを区切りで分ける (path は書き換える) */
static int split(char *path, char **seg)
{
    int n = 0;
    char *p = path;

    if (*p != '/')
        return -1;
    while (*p == '/') {
        *p++ = '\0';
        if (n == MAX_DEPTH || *p == '\0' || *p == '/' || *p == '@')
            return -1;
        seg[n++] = p;
        while (*p && *p != '/')
            p++;
    }
    return n;
}

/* 要素 n が区切り seg (name または name@x) に合うか */
static int match(xmlNodePtr n, const char *seg)
{
    const char *at = strchr(seg, '@');
    size_t len = at ? (size_t)(at - seg) : strlen(seg);
    xmlChar *attr;
    int ok;

    if (n->type != XML_ELEMENT_NODE || strlen((const char *)n->name) != len
        || strncmp((const char *)n->name, seg, len) != 0)
        return 0;
    if (!at)
        return 1;
    attr = xmlGetProp(n, BAD_CAST "name");
    ok = attr && strcmp((const char *)attr, at + 1) == 0;
    xmlFree(attr);
    return ok;
}

/* パスに当たる要素を文書順に out へ集める (max まで)。数を返す */
static int walk(xmlNodePtr n, char **seg, int nseg, xmlNodePtr *out, int cnt, int max)
{
    xmlNodePtr c;

    if (cnt >= max || !match(n, seg[0]))
        return cnt;
    if (nseg == 1) {
        out[cnt++] = n;
        return cnt;
    }
    for (c = n->children; c && cnt < max; c = c->next)
        cnt = walk(c, seg + 1, nseg - 1, out, cnt, max);
    return cnt;
}

/* 最初に当たった文書の要素を集める。エラーなら負のコード */
static int find(const char *path, xmlNodePtr *out, int max)
{
    char buf[1024];
    char *seg[MAX_DEPTH];
    xmlDocPtr d[MAX_POLICY + 1];
    int nseg, nd, i, cnt = 0;

    if (!inited)
        return -CLP_XMLERR_NOT_INIT;
    nd = docs(d);
    if (nd == 0)
        return -CLP_XMLERR_NOT_LOAD;
    if (!path || strlen(path) >= sizeof buf)
        return -CLP_XMLERR_INVALID_PATH;
    strcpy(buf, path);
    nseg = split(buf, seg);
    if (nseg <= 0)
        return -CLP_XMLERR_INVALID_PATH;
    for (i = 0; i < nd && cnt == 0; i++)
        cnt = walk(xmlDocGetRootElement(d[i]), seg, nseg, out, 0, max);
    return cnt ? cnt : -CLP_XMLERR_NOTEXIST_PATH;
}

int xmllib_init(const char *type)
{
    inited = 1;
    return CLP_XMLERR_SUCCESS;
}

int xmllib_term(void)
{
    int i;

    xmlFreeDoc(conf);
    conf = NULL;
    for (i = 0; i < MAX_POLICY; i++) {
        xmlFreeDoc(pols[i].doc);
        pols[i].doc = NULL;
    }
    inited = 0;
    return CLP_XMLERR_SUCCESS;
}

int xmllib_load_config(int reload)
{
    if (!inited)
        return CLP_XMLERR_NOT_INIT;
    return load("clp.conf", &conf);
}

int xmllib_unload_config(void)
{
    if (!inited)
        return CLP_XMLERR_NOT_INIT;
    if (!conf)
        return CLP_XMLERR_NOT_LOAD;
    xmlFreeDoc(conf);
    conf = NULL;
    return CLP_XMLERR_SUCCESS;
}

static int policy(const char *type)
{
    int i;

    for (i = 0; i < MAX_POLICY; i++)
        if (pols[i].doc && strcmp(pols[i].type, type) == 0)
            return i;
    return -1;
}

int xmllib_load_policy(const char *type)
{
    char file[80];
    int i, ret;

    if (!inited)
        return CLP_XMLERR_NOT_INIT;
    if (!type || strlen(type) >= sizeof pols[0].type)
        return CLP_XMLERR_OTHER;
    if ((i = policy(type)) < 0)
        for (i = 0; i < MAX_POLICY && pols[i].doc; i++)
            ;
    if (i == MAX_POLICY)
        return CLP_XMLERR_OTHER;
    snprintf(file, sizeof file, "%s.pol", type);
    ret = load(file, &pols[i].doc);
    if (ret == CLP_XMLERR_SUCCESS)
        strcpy(pols[i].type, type);
    return ret;
}

int xmllib_unload_policy(const char *type)
{
    int i;

    if (!inited)
        return CLP_XMLERR_NOT_INIT;
    i = type ? policy(type) : -1;
    if (i < 0)
        return CLP_XMLERR_NOT_LOAD;
    xmlFreeDoc(pols[i].doc);
    pols[i].doc = NULL;
    return CLP_XMLERR_SUCCESS;
}

/* 値 = 要素直下のテキスト。*psize は入力でバッファ長、出力で必要長 (NUL 込み) */
int xmllib_get_value(const char *path, int type, char *value, int *psize)
{
    xmlNodePtr n, c;
    xmlBufferPtr text;
    int ret, need;

    if (!psize)
        return CLP_XMLERR_OTHER;
    ret = find(path, &n, 1);
    if (ret < 0)
        return -ret;
    text = xmlBufferCreate();
    for (c = n->children; c; c = c->next)
        if (c->type == XML_TEXT_NODE || c->type == XML_CDATA_SECTION_NODE)
            xmlBufferCat(text, c->content);
    need = xmlBufferLength(text) + 1;
    if (!value || *psize < need)
        ret = CLP_XMLERR_NOTENOUGH_SIZE;
    else {
        memcpy(value, xmlBufferContent(text), need);
        ret = CLP_XMLERR_SUCCESS;
    }
    *psize = need;
    xmlBufferFree(text);
    return ret;
}

/* パスに当たる要素すべての name 属性を CLP_VALUE_LEN ごとの枠に並べる */
int xmllib_enum_value(const char *path, char *value, int *psize)
{
    xmlNodePtr *n;
    xmlChar *name;
    int cnt, i, k = 0, need;

    if (!psize)
        return CLP_XMLERR_OTHER;
    n = malloc(sizeof(xmlNodePtr) * 4096);
    cnt = find(path, n, 4096);
    for (i = 0; i < cnt; i++)
        if (xmlHasProp(n[i], BAD_CAST "name"))
            n[k++] = n[i];
    if (cnt < 0 || k == 0) {
        free(n);
        return cnt < 0 ? -cnt : CLP_XMLERR_NOTEXIST_VALUE;
    }
    need = k * CLP_VALUE_LEN;
    if (!value || *psize < need) {
        *psize = need;
        free(n);
        return CLP_XMLERR_NOTENOUGH_SIZE;
    }
    memset(value, 0, need);
    for (i = 0; i < k; i++) {
        name = xmlGetProp(n[i], BAD_CAST "name");
        strncpy(value + i * CLP_VALUE_LEN, (const char *)name, CLP_VALUE_LEN - 1);
        xmlFree(name);
    }
    *psize = need;
    free(n);
    return CLP_XMLERR_SUCCESS;
}
