/*
 * Base for text-producing actions: Execute creates Name.txt in the current save folder, has the
 * subclass's Write fill it, and returns that path.
 */
using System;
using System.IO;
using LogTool.Model;

namespace LogTool.Actions
{
    /// <summary>
    /// 把收集到的信息写入保存目录下的 "名称.txt"，返回其路径
    /// </summary>
    abstract class WriteTextAction : IAction
    {
        public string Execute(OutputItem item)
        {
            try
            {
                var savePath = MainViewModel.ShareInstance.GetCurrentSavePath();
                var path = Path.Combine(savePath, string.Format("{0}.txt", item.Name));
                // StreamWriter overwrites an existing file of the same name, and the using closes
                // it before the path is returned.
                using (var writer = new StreamWriter(path))
                {
                    Write(item, writer);
                }
                return path;
            }
            catch (Exception ex)
            {
                // Any failure, including one inside Write, returns the exception message in place
                // of a path.
                return ex.Message;
            }
        }

        protected abstract void Write(OutputItem item, TextWriter writer);

        public void UpdateMessage(Action<string> action)
        {
            action.Invoke(null);
        }
    }
}
