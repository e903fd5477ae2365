/* Stand-in helper (stubs/mydefrag): the values a test or a try gives the stand-ins of the native
 * defragmentation engine and of SSDTest. MYDEFRAG_VALUES names a text file of NAME=value lines
 * (by its full path: the plug-in changes the current directory); it is read again at every call,
 * so a test can change the values while a run goes on. */
#ifndef MYDEFRAG_VALUES_H
#define MYDEFRAG_VALUES_H

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Copies the value of name into value (size bytes) and returns 1, or returns 0 when the file or
 * the line is missing. */
static int ReadValue(const char *name, char *value, size_t size)
{
  const char *path = getenv("MYDEFRAG_VALUES");
  char line[256];
  size_t length = strlen(name);
  int found = 0;
  FILE *file = path ? fopen(path, "r") : NULL;
  if (!file)
    return 0;
  while (!found && fgets(line, sizeof line, file))
  {
    if (strncmp(line, name, length) == 0 && line[length] == '=')
    {
      line[strcspn(line, "\r\n")] = '\0';
      snprintf(value, size, "%s", line + length + 1);
      found = 1;
    }
  }
  fclose(file);
  return found;
}

#endif
