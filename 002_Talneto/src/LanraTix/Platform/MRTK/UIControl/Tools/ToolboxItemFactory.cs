/*
 * Abstract base that keeps a tool and its name for subclasses that build the toolbox GameObject in
 * Create; a null tool name becomes an empty string.
 */
using UnityEngine;

using Talneto.LanraTix.Geology.MRTK.Tools;

namespace Talneto.LanraTix.Platform.MRTK.UIControl.Tools
{
    public abstract class ToolboxItemFactory<T>
    {
        public ToolBase Tool { get; set; }
        public string Name { get; set; }

        public ToolboxItemFactory(ToolBase tool)
        {
            Tool = tool;
            Name = tool.Name ?? "";
        }


        public abstract GameObject Create();
    }
}
