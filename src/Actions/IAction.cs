using System;
using LogTool.Model;

namespace LogTool.Actions
{
    /// <summary>
    /// 一种输出项的收集动作，以 OutputType 的名称导出
    /// </summary>
    public interface IAction
    {
        string Execute(OutputItem item);

        void UpdateMessage(Action<string> action);
    }
}
