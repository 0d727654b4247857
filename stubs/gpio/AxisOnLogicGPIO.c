/* Stand-in for the GPIO board's native library (AxisOnLogicGPIO.dll), built by the component's build
 * as libAxisOnLogicGPIO.dll.so. The board's 8 inputs and 8 outputs live in the text file named by the
 * GPIO_STUB_FILE environment variable, one line each, 1 for active and 0 for inactive:
 *   inputs: 0 0 0 0 0 0 0 0
 *   outputs: 0 0 0 0 0 0 0 0
 * A user flips an input by editing the file; GPIOWrite writes the outputs into it. */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define PORTS 8

typedef struct { int port; int state; } PinState;
typedef void (*PinCallback)(PinState);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int inputs[PORTS], outputs[PORTS], lastInputs[PORTS], boardState[PORTS];
static int handle = 1;

static const char *file_path(void) { return getenv("GPIO_STUB_FILE"); }

static void parse_line(const char *text, const char *name, int *levels)
{
    const char *line = strstr(text, name);
    if (!line) return;
    line += strlen(name);
    for (int i = 0; i < PORTS; i++) {
        char *end;
        long level = strtol(line, &end, 10);
        if (end == line) return;
        levels[i] = level != 0;
        line = end;
    }
}

static void load(void)
{
    FILE *f = fopen(file_path(), "r");
    if (!f) return;
    char text[512] = { 0 };
    fread(text, 1, sizeof text - 1, f);
    fclose(f);
    parse_line(text, "inputs:", inputs);
    parse_line(text, "outputs:", outputs);
}

static void save(void)
{
    char tmp[4096];
    snprintf(tmp, sizeof tmp, "%s.tmp", file_path());
    FILE *f = fopen(tmp, "w");
    if (!f) return;
    fputs("inputs:", f);
    for (int i = 0; i < PORTS; i++) fprintf(f, " %d", inputs[i]);
    fputs("\noutputs:", f);
    for (int i = 0; i < PORTS; i++) fprintf(f, " %d", outputs[i]);
    fputs("\n", f);
    fclose(f);
    rename(tmp, file_path());
}

void *Connect(void)
{
    if (!file_path()) return NULL;
    pthread_mutex_lock(&lock);
    FILE *f = fopen(file_path(), "r");
    if (f) fclose(f);
    else save();
    load();
    memcpy(lastInputs, inputs, sizeof inputs);
    pthread_mutex_unlock(&lock);
    return &handle;
}

void Disconnect(void *fd) { (void)fd; }

/* The board reports its inputs active-low: 0 is an active input. */
int *GetGPIOState(void)
{
    pthread_mutex_lock(&lock);
    load();
    for (int i = 0; i < PORTS; i++) boardState[i] = inputs[i] ? 0 : 1;
    memcpy(lastInputs, inputs, sizeof inputs);
    pthread_mutex_unlock(&lock);
    return boardState;
}

/* Calls back each input whose level changed since the last read, with state 1 for active. */
void GPIORead(PinCallback callback, void *fd)
{
    PinState changed[PORTS];
    int count = 0;
    (void)fd;
    pthread_mutex_lock(&lock);
    load();
    for (int i = 0; i < PORTS; i++) {
        if (inputs[i] != lastInputs[i]) {
            changed[count].port = i;
            changed[count++].state = inputs[i];
            lastInputs[i] = inputs[i];
        }
    }
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < count; i++) callback(changed[i]);
}

void GPIOWrite(int port, int state, void *fd)
{
    (void)fd;
    if (port < 0 || port >= PORTS) return;
    pthread_mutex_lock(&lock);
    load();
    outputs[port] = state != 0;
    save();
    pthread_mutex_unlock(&lock);
}
