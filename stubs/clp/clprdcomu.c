/*
 * clprdcomu.dll のスタンドイン (libclprdcomu.so): クラスタへ CPU とメモリの値を渡す rdcomu_trans。
 * 受け取った値を時刻付きの 1 行でインストールパスの log/rdcomu.log に追記し、0 を返す
 * (書けなければ -1)。
 */
#include "clpinst.h"
#include <sys/stat.h>
#include <time.h>

int rdcomu_trans(long long tick, double cpu_util, unsigned long long mem_free, unsigned long long mem_total)
{
    char path[PATH_MAX], stamp[32];
    time_t now = time(NULL);
    FILE *f;

    clp_install_path((void *)rdcomu_trans, path, sizeof path);
    strncat(path, "/log", sizeof path - strlen(path) - 1);
    mkdir(path, 0755);
    strncat(path, "/rdcomu.log", sizeof path - strlen(path) - 1);
    if (!(f = fopen(path, "a")))
        return -1;
    strftime(stamp, sizeof stamp, "%Y/%m/%d %H:%M:%S", localtime(&now));
    fprintf(f, "%s tick=%lld cpu_util=%g mem_free=%llu mem_total=%llu\n",
            stamp, tick, cpu_util, mem_free, mem_total);
    fclose(f);
    return 0;
}
