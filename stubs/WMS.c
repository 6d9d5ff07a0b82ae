/* 替身：代替产品的分拣系统 WMS.exe。
 * 一个本地程序，启动后一直运行，直到被结束；升级工具按进程名 WMS 找到、关闭并重新启动它。
 * 由 install.sh 编译，不作为二进制文件提交。 */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
    return 0;
}
