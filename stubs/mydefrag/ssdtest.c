/* Stand-in for SSDTest.dll (built as libSSDTest.so beside MxDefragModule.dll), with the one member
 * MxDefragModule calls. It reads no device: a drive number counts as a solid-state drive (1) when
 * it stands in the value SSD of the values file (values.h), e.g. "SSD=0,2"; else 0. */
#include "values.h"

int SSDTest(int driveNumber, int flags)
{
  char value[256], *item;
  if (!ReadValue("SSD", value, sizeof value))
    return 0;
  for (item = strtok(value, ","); item; item = strtok(NULL, ","))
    if (atoi(item) == driveNumber)
      return 1;
  return 0;
}
