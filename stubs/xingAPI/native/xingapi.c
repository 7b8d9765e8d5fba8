/* 대역(stand-in): LS증권 xingAPI.dll (와 그 너머의 LS 거래 서버) — 여기서는 구할 수 없다.
 * Mono 의 <dllmap> 이 xingAPI.dll, user32.dll(PostMessage, LockWindowUpdate), kernel32.dll(SetDllDirectory)을
 * 이 라이브러리로 돌린다. ETK_* 호출은 모두 같은 폴더의 관리 코드 XingApiStandIn.dll 의
 * XingApiStandIn.Etk.Call(int fn, long a1..a7) 로 넘기고, PostMessage 는 Mono 내부의
 * System.Windows.Forms.XplatUI.PostMessage 를 부른다. libmono 를 링크하지 않는다: mono 실행 파일이 임베딩 심볼을 내보낸다.
 * 빌드: gcc -shared -fPIC -I/usr/include/mono-2.0 -o libxingapi.so xingapi.c  (stubs/xingAPI/XingApiStandIn.csproj 가 한다) */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <mono/jit/jit.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/image.h>
#include <mono/metadata/object.h>
#include <mono/metadata/threads.h>

typedef int64_t L;

/* P/Invoke 로 들어온 스레드는 이미 붙어 있고 그 AppDomain 에 있다(테스트 호스트는 AppDomain 을 따로 쓸 수 있다).
 * 붙지 않은 스레드만 루트 도메인에 붙인다 — 붙은 스레드에 mono_thread_attach(root) 를 하면 도메인이 바뀐다. */
static MonoDomain *domain(void)
{
    MonoDomain *d = mono_domain_get();
    if (!d) { d = mono_get_root_domain(); mono_thread_attach(d); }
    return d;
}

static MonoDomain *loaded_in[16];     /* 도메인마다 어셈블리를 한 번 연다 */
static MonoMethod *etk_call[16];

static MonoMethod *standin(MonoDomain *d)
{
    int i;
    for (i = 0; i < 16 && loaded_in[i]; i++)
        if (loaded_in[i] == d) return etk_call[i];
    Dl_info info;
    char path[4096];
    if (!dladdr((void *)&standin, &info) || !info.dli_fname) return NULL;
    snprintf(path, sizeof path, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    snprintf(slash ? slash + 1 : path, sizeof path - (slash ? (size_t)(slash + 1 - path) : 0), "XingApiStandIn.dll");
    MonoAssembly *asm_ = mono_domain_assembly_open(d, path);   /* 이 도메인에 이미 있으면 그것을 준다 */
    if (!asm_) { fprintf(stderr, "[xingAPI 대역] %s 를 열 수 없음\n", path); return NULL; }
    MonoClass *k = mono_class_from_name(mono_assembly_get_image(asm_), "XingApiStandIn", "Etk");
    MonoMethod *m = k ? mono_class_get_method_from_name(k, "Call", 8) : NULL;
    if (!m) { fprintf(stderr, "[xingAPI 대역] XingApiStandIn.Etk.Call 없음\n"); return NULL; }
    if (i < 16) { etk_call[i] = m; loaded_in[i] = d; }
    return m;
}

static L call(int fn, L a1, L a2, L a3, L a4, L a5, L a6, L a7)
{
    MonoDomain *d = domain();
    MonoMethod *m = standin(d);
    if (!m) return -1;
    void *args[8] = { &fn, &a1, &a2, &a3, &a4, &a5, &a6, &a7 };
    MonoObject *exc = NULL;
    MonoObject *r = mono_runtime_invoke(m, NULL, args, &exc);
    if (exc || !r) return -1;
    return *(L *)mono_object_unbox(r);
}

#define P(x) ((L)(intptr_t)(x))
typedef void *HWND;
typedef const char *S;

/* ---- xingAPI.dll (번호는 XingApiStandIn.Etk.Fn 과 같다) ---- */
void ETK_SetMainWnd(HWND h) { call(0, P(h), 0, 0, 0, 0, 0, 0); }
int ETK_Connect(HWND h, S ip, int port, int startMsg, int timeout, int maxPacket) { return (int)call(1, P(h), P(ip), port, startMsg, timeout, maxPacket, 0); }
int ETK_IsConnected(void) { return (int)call(2, 0, 0, 0, 0, 0, 0, 0); }
int ETK_Disconnect(void) { return (int)call(3, 0, 0, 0, 0, 0, 0, 0); }
int ETK_Login(HWND h, S id, S pwd, S certPwd, int type, int showErrDlg) { return (int)call(4, P(h), P(id), P(pwd), P(certPwd), type, showErrDlg, 0); }
int ETK_Request(HWND h, S tr, void *data, int size, int next, S contKey, int timeout) { return (int)call(5, P(h), P(tr), P(data), size, next, P(contKey), timeout); }
void ETK_ReleaseRequestData(int reqId) { call(6, reqId, 0, 0, 0, 0, 0, 0); }
void ETK_ReleaseMessageData(void *p) { call(7, P(p), 0, 0, 0, 0, 0, 0); }
int ETK_AdviseRealData(HWND h, S tr, S key, int keyLen) { return (int)call(8, P(h), P(tr), P(key), keyLen, 0, 0, 0); }
int ETK_UnadviseRealData(HWND h, S tr, S key, int keyLen) { return (int)call(9, P(h), P(tr), P(key), keyLen, 0, 0, 0); }
int ETK_UnadviseWindow(HWND h) { return (int)call(10, P(h), 0, 0, 0, 0, 0, 0); }
int ETK_GetAccountListCount(void) { return (int)call(11, 0, 0, 0, 0, 0, 0, 0); }
int ETK_GetAccountList(int i, char *buf, int size) { return (int)call(12, i, P(buf), size, 0, 0, 0, 0); }
int ETK_GetLastError(void) { return (int)call(13, 0, 0, 0, 0, 0, 0, 0); }
int ETK_GetErrorMessage(int code, char *buf, int size) { return (int)call(14, code, P(buf), size, 0, 0, 0, 0); }
int ETK_GetAccountName(S acc, char *buf, int size) { return (int)call(15, P(acc), P(buf), size, 0, 0, 0, 0); }
int ETK_GetAcctDetailName(S acc, char *buf, int size) { return (int)call(16, P(acc), P(buf), size, 0, 0, 0, 0); }
int ETK_GetAcctNickname(S acc, char *buf, int size) { return (int)call(17, P(acc), P(buf), size, 0, 0, 0, 0); }
void ETK_GetETKMedia(char *buf) { call(18, P(buf), 0, 0, 0, 0, 0, 0); }
int ETK_RequestService(HWND h, S code, S data) { return (int)call(19, P(h), P(code), P(data), 0, 0, 0, 0); }
int ETK_RequestLinkToHTS(HWND h, S key, S data, S filler) { return (int)call(20, P(h), P(key), P(data), P(filler), 0, 0, 0); }
int ETK_Decompress(void *src, void *dst, int len) { return (int)call(21, P(src), P(dst), len, 0, 0, 0, 0); }
void ETK_AdviseLinkFromHTS(HWND h) { call(22, P(h), 0, 0, 0, 0, 0, 0); }
void ETK_UnAdviseLinkFromHTS(HWND h) { call(23, P(h), 0, 0, 0, 0, 0, 0); }

/* ---- user32.dll / kernel32.dll ---- */
static MonoMethod *xplat_post;

int PostMessage(HWND h, int msg, void *w, void *l)
{
    domain();
    if (!xplat_post)
    {
        MonoImage *img = mono_image_loaded("System.Windows.Forms");
        MonoClass *k = img ? mono_class_from_name(img, "System.Windows.Forms", "XplatUI") : NULL;
        xplat_post = k ? mono_class_get_method_from_name(k, "PostMessage", 4) : NULL;
        if (!xplat_post) return 0;
    }
    void *args[4] = { &h, &msg, &w, &l };   /* Msg 는 int 열거형 */
    MonoObject *exc = NULL;
    MonoObject *r = mono_runtime_invoke(xplat_post, NULL, args, &exc);
    return (!exc && r) ? *(int8_t *)mono_object_unbox(r) != 0 : 0;
}

int LockWindowUpdate(HWND h) { (void)h; return 1; }
int SetDllDirectory(const void *path) { (void)path; return 1; }
