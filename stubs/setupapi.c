/* Stand-in for Windows' setupapi.dll off Windows (see README): the four functions that Native.cs
   declares, answering a device list with no devices. Built into libsetupapi.so beside the program. */

/* Any handle but INVALID_HANDLE_VALUE (-1); it must fit the 32 bits of IntPtr.ToInt32. */
void *SetupDiGetClassDevsA(void *classGuid, unsigned int enumerator, void *hwndParent, unsigned int flags)
{
    return (void *)1;
}

int SetupDiEnumDeviceInfo(void *deviceInfoSet, unsigned int memberIndex, void *deviceInfoData)
{
    return 0;
}

int SetupDiDestroyDeviceInfoList(void *deviceInfoSet)
{
    return 1;
}

int SetupDiGetDeviceRegistryPropertyA(void *deviceInfoSet, void *deviceInfoData, unsigned int property,
    unsigned int propertyRegDataType, char *propertyBuffer, unsigned int propertyBufferSize, void *requiredSize)
{
    return 0;
}
