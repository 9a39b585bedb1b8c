/* Stand-in for the window-message side of AmsHartDriverInterface.dll (Windows), which announces each
 * received message by posting the registered message number to the registered window (user32's
 * PostMessage). Here the windows are Mono's Windows Forms windows, which only Mono itself can reach: the
 * message is posted through Mono's embedding API (found in the running process with dlsym) calling
 * System.Windows.Forms.XplatUI.PostMessage(IntPtr, Msg, IntPtr, IntPtr), the PostMessage of Mono's
 * Windows Forms, in the application domain that registered the window (its statics hold the window).
 * The posting thread is attached to Mono only while it posts. */
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>

#include "hartdriver.h"

static struct
{
    int bound;
    void *(*domain_get)(void);
    void *(*thread_attach)(void *domain);
    void (*thread_detach)(void *thread);
    void *(*image_loaded)(const char *name);
    void *(*class_from_name)(void *image, const char *name_space, const char *name);
    void *(*method_from_name)(void *klass, const char *name, int param_count);
    void *(*runtime_invoke)(void *method, void *obj, void **params, void **exc);
    void *post_message;
} mono;

static pthread_mutex_t bind_lock = PTHREAD_MUTEX_INITIALIZER;

static int bind_functions(void)
{
    *(void **)&mono.domain_get = dlsym(RTLD_DEFAULT, "mono_domain_get");
    *(void **)&mono.thread_attach = dlsym(RTLD_DEFAULT, "mono_thread_attach");
    *(void **)&mono.thread_detach = dlsym(RTLD_DEFAULT, "mono_thread_detach");
    *(void **)&mono.image_loaded = dlsym(RTLD_DEFAULT, "mono_image_loaded");
    *(void **)&mono.class_from_name = dlsym(RTLD_DEFAULT, "mono_class_from_name");
    *(void **)&mono.method_from_name = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    *(void **)&mono.runtime_invoke = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    return mono.domain_get && mono.thread_attach && mono.thread_detach && mono.image_loaded
        && mono.class_from_name && mono.method_from_name && mono.runtime_invoke;
}

void *window_domain(void)
{
    pthread_mutex_lock(&bind_lock);
    if (mono.bound == 0)
        mono.bound = bind_functions() ? 1 : -1;
    pthread_mutex_unlock(&bind_lock);
    return mono.bound > 0 ? mono.domain_get() : NULL;
}

/* XplatUI.PostMessage, looked up once Windows Forms is loaded; called attached to Mono. */
static void *post_method(void)
{
    if (mono.post_message == NULL)
    {
        void *image = mono.image_loaded("System.Windows.Forms");
        void *xplatui = image ? mono.class_from_name(image, "System.Windows.Forms", "XplatUI") : NULL;
        if (xplatui != NULL)
            mono.post_message = mono.method_from_name(xplatui, "PostMessage", 4);
    }
    return mono.post_message;
}

int post_window_message(void *domain, void *window, uint32_t message, intptr_t wparam, intptr_t lparam)
{
    void *thread, *method, *exc = NULL, *result = NULL;
    int32_t msg = (int32_t)message;

    if (domain == NULL || window == NULL || mono.bound <= 0)
        return 0;
    thread = mono.thread_attach(domain);
    pthread_mutex_lock(&bind_lock);
    method = post_method();
    pthread_mutex_unlock(&bind_lock);
    if (method != NULL)
    {
        void *args[4] = { &window, &msg, &wparam, &lparam };
        result = mono.runtime_invoke(method, NULL, args, &exc);
    }
    mono.thread_detach(thread);
    return result != NULL && exc == NULL;
}
