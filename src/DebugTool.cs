using System;
using System.Collections.Generic;

/// <summary>
/// 调试工具
/// 
/// 使用方式
/// 例如：添加命令
/// mTool = new DebugTool();
/// string cmd = "PKT";/// 命令名称
/// mTool.AddCmd(cmd, Pkt, "pid", "点击某个模块，关闭/开启收发包打印");/// 后2个参数是封装提示参数/描述
/// 
/// private void Pkt(string[] param)/// 上面方法添加的回调
/// {
///    /// 自己命令响应逻辑
/// }
/// 
/// </summary>
public class DebugTool
{
    /// <summary>
    /// Handler for one command. It receives that command's parameters.
    /// </summary>
    public delegate void CMD(string[] param);

    class CMDData
    {
        public string CmdName;
        public string Paramester;
        public string Description;
        public CMD Cmd;
    }

    Dictionary<string, CMDData> _cmdMap = new Dictionary<string, CMDData>();

    public void AddCmd(string cmdName, CMD cmdContent, string paramsDescription, string cmdDescription)
    {
        CMDData cmdData = new CMDData();
        // The key is lower-cased so names differing only in case map to one entry. CmdName keeps
        // the casing it was given.
        string key = cmdName.ToLower();

        cmdData.Cmd = cmdContent;
        cmdData.CmdName = cmdName;
        cmdData.Paramester = paramsDescription;
        cmdData.Description = cmdDescription;

        // Dictionary.Add throws ArgumentException when a command with the same lower-cased name
        // was already added.
        _cmdMap.Add(key, cmdData);
    }
}
