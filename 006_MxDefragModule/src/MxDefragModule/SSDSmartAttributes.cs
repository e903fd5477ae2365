/*
 * Byte-valued enum that names SSD SMART attribute identifiers by their numeric codes.
 */
using MxDrivePackage;

namespace MxDefragModule
{
    enum SSDSmartAttributes : byte
    {
        ProgamFailCount1 = 0xAB,
        EraseFailBlockCount = 0xAC,
        WearRangeDelta = 0xB1,
        ProgramFailCount2 = 0xB5,
        EraseFailCount = 0xB6,
        AvailableReservedSpace = 0xE8,
        SandForceInternal1 = 0xE9,
        SandForceInternal2 = 0xEA,
    }
}
