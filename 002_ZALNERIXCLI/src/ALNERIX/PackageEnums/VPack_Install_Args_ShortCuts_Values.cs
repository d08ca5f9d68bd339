/*
 * Shortcut kinds for install arguments, each given its text through EnumStringValue; -1 is the
 * null value.
 */
namespace ALNERIX.PackageEnums;

public enum VPACK_INSTALL_ARGS_SHORTCUTS_VALUES
{
    [EnumStringValue("null")]
    VPACK_INSTALLERARGS_SHORTCUTS_NULL = -1,
    
    [EnumStringValue("exe")]
    VPACK_INSTALLERARGS_SHORTCUTS_EXE   =  0,
    
    [EnumStringValue("zalnerix")]
    VPACK_INSTALLERARGS_SHORTCUTS_ZALNERIX  =  1
}
