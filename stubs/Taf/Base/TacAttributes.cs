// Stand-in for the pendant app framework's view attributes and enums (DRAVEVIO.Robotics.Taf.Base).
using System;

namespace DRAVEVIO.Robotics.Taf.Base
{
    /// <summary>How the host holds a view.</summary>
    public enum TacContainerType
    {
        Dockable
    }

    /// <summary>Kind of a start-panel entry.</summary>
    public enum TacStartPanelItemTag
    {
        Normal
    }

    /// <summary>Marks a view class: its container type, task-bar text key and image.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TacAttribute : Attribute
    {
        public TacAttribute(TacContainerType type, string textKey, string imageName)
        {
            ContainerType = type;
            TextKey = textKey;
            ImageName = imageName;
        }

        public TacContainerType ContainerType { get; private set; }

        public string TextKey { get; private set; }

        public string ImageName { get; private set; }
    }

    /// <summary>The start-panel entry of a view: text key, the assembly file and type to load.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TacStartPanelInfoAttribute : Attribute
    {
        public TacStartPanelInfoAttribute(string textKey, string assemblyFile, string typeName)
        {
            TextKey = textKey;
            AssemblyFile = assemblyFile;
            TypeName = typeName;
        }

        public string TextKey { get; private set; }

        public string AssemblyFile { get; private set; }

        public string TypeName { get; private set; }

        public string ImagePath { get; set; }

        public TacStartPanelItemTag ItemTag { get; set; }
    }
}
