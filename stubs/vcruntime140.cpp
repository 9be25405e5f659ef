// Stands in for Windows' vcruntime140.dll: _CxxThrowException raises a native C++ exception.
// With no exception object it is a rethrow with none active, which ends the process as an
// unhandled native exception does.
extern "C" void _CxxThrowException(void *pExceptionObject, void *pThrowInfo)
{
    if (pExceptionObject == nullptr)
        throw;
    throw pExceptionObject;
}
