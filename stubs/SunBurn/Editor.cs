// Stand-in for the SunBurn engine's editor attributes, editor state and serialization helper.
using System;
using System.Runtime.Serialization;

namespace SynapseGaming.LightingSystem.Editor
{
    public enum ControlType
    {
        Default,
        CheckBox,
        Color
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EditorCreatedObjectAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EditorPropertyAttribute : Attribute
    {
        public EditorPropertyAttribute(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; private set; }
        public string Description { get; set; }
        public string ToolTipText { get; set; }
        public ControlType ControlType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EditorNumberPadOptionsAttribute : Attribute
    {
        public EditorNumberPadOptionsAttribute(int decimals, float min, float max, float step)
        {
            Decimals = decimals;
            Min = min;
            Max = max;
            Step = step;
        }

        public int Decimals { get; private set; }
        public float Min { get; private set; }
        public float Max { get; private set; }
        public float Step { get; private set; }
    }

    // No editor is ever attached to the game.
    public class SceneEditor
    {
        public bool EditorAttached { get { return false; } }
    }
}

namespace SynapseGaming.LightingSystem.Serialization
{
    public static class SerializationHelper
    {
        // Reads the named value into field; an absent optional value leaves field as it is.
        public static void DeserializeField<T>(ref T field, SerializationInfo info, string name, bool optional)
        {
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == name)
                {
                    field = (T)info.GetValue(name, typeof(T));
                    return;
                }
            }
            if (!optional)
            {
                throw new SerializationException("Missing field " + name);
            }
        }
    }
}
