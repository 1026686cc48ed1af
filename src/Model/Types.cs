/*
 * Enumerations for the kinds of input fields and of output items.
 */
namespace LogTool
{
    /// <summary>
    /// 输入项类型
    /// </summary>
    public enum InputType
    {
        TextBox,
        Description,
        ReadOnly
    }

    /// <summary>
    /// 输出项类型，名称即对应 IAction 的导出名
    /// </summary>
    public enum OutputType
    {
        /// <summary>
        /// Export attributes repeat these names as string literals, so renaming a member requires
        /// changing its attribute too.
        /// </summary>
        CopyFile,
        CopyFolder,
        GetVersion,
        GetSystemLog,
        GetSystemEnvironment,
        GetSimpleSystemEnvironment,
        GetProcessInformation,
        GetDiagnose
    }
}
