/* Stand-in for the native defragmentation engine MyDefragDll_64.dll (built as libMyDefragDll_64.so,
 * which Mono finds beside MxDefragModule.dll), with the members MxDefragModule calls: MydInit,
 * MydRunCommandline, MydReplaceMacros, MydStop, MydCleanup. It does not analyse or defragment:
 * it keeps each command line it is given in the file named by MYDEFRAG_LOG, a run lasts the value
 * Seconds (0 when not given) or until MydStop, and the macros are answered from the values file
 * (values.h), so that the plug-in's own code computes the results. */
#include <time.h>
#include <unistd.h>
#include "values.h"

typedef struct
{
  volatile int stopped;
} Context;

void *MydInit(void)
{
  return calloc(1, sizeof(Context));
}

/* Fails like the engine when the script given with -r cannot be read. */
int MydRunCommandline(Context *context, const char *commandLine)
{
  const char *log = getenv("MYDEFRAG_LOG");
  const char *script = strstr(commandLine, "-r \"");
  char path[4096], value[64];
  FILE *file;
  time_t start = time(NULL);

  if (log && (file = fopen(log, "a")))
  {
    fprintf(file, "%s\n", commandLine);
    fclose(file);
  }
  if (!script || sscanf(script + 4, "%4095[^\"]", path) != 1 || access(path, R_OK) != 0)
    return 0;
  while (!context->stopped && ReadValue("Seconds", value, sizeof value) && difftime(time(NULL), start) < atof(value))
    usleep(50000);
  return !context->stopped;
}

/* Replaces each !NAME! of input with the value NAME; a macro without a value stays as it is. */
void MydReplaceMacros(Context *context, const char *input, char *output, int outputLength)
{
  char name[64], value[256];
  int used = 0;
  while (*input && used < outputLength - 1)
  {
    const char *end = *input == '!' ? strchr(input + 1, '!') : NULL;
    size_t length = end ? (size_t)(end - input - 1) : 0;
    if (end && length < sizeof name)
    {
      memcpy(name, input + 1, length);
      name[length] = '\0';
      if (!ReadValue(name, value, sizeof value))
        snprintf(value, sizeof value, "!%s!", name);
      used += snprintf(output + used, outputLength - used, "%s", value);
      if (used > outputLength - 1)
        used = outputLength - 1;
      input = end + 1;
    }
    else
      output[used++] = *input++;
  }
  output[used] = '\0';
}

void MydStop(Context *context, int timeOut)
{
  context->stopped = 1;
}

void MydCleanup(Context *context)
{
  free(context);
}
