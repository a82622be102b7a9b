// Stand-ins for Unity's value types, attributes, assets and the components the scripts use, and for
// the phone's services: sound, the achievement service and Android's JNI bridge. They print what a
// phone would play or do.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public record struct Vector2(float x, float y)
    {
        public static readonly Vector2 zero = new Vector2(0, 0);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public static readonly Vector3 one = new Vector3(1, 1, 1);
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static readonly Color white = new Color(1, 1, 1, 1);
        public static readonly Color green = new Color(0, 1, 0, 1);
    }

    public record struct Rect(float x, float y, float width, float height);

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("Sound " + clip.name);
        }
    }

    public class Animator : Component
    {
        Dictionary<string, int> m_parameters = new Dictionary<string, int>();

        internal override Object Copy()
        {
            var copy = (Animator)base.Copy();
            copy.m_parameters = new Dictionary<string, int>(m_parameters);
            return copy;
        }

        public void SetBool(string name, bool value)
        {
            m_parameters[name] = value ? 1 : 0;
        }

        public bool GetBool(string name)
        {
            int value;
            return m_parameters.TryGetValue(name, out value) && value != 0;
        }

        public void SetInteger(string name, int value)
        {
            m_parameters[name] = value;
        }
    }

    /// <summary>
    /// A blank texture: every pixel is transparent black.
    /// </summary>
    public class Texture2D : Object
    {
        readonly int m_width;
        readonly int m_height;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        public byte[] EncodeToPNG()
        {
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(new byte[m_width * m_height * 4], m_width, m_height, ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// Stands in for the sign-in and achievement service: the report is printed and no answer
    /// comes back.
    /// </summary>
    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Console.WriteLine("Achievement " + achievementID + " " + progress + "%");
        }
    }

    /// <summary>
    /// Stands in for Android's JNI bridge: each Java call is printed, and its result is a new
    /// object named for the call.
    /// </summary>
    public class AndroidJavaObject
    {
        readonly string m_name;

        internal AndroidJavaObject(string name, bool quiet)
        {
            m_name = name;
        }

        public AndroidJavaObject(string className, params object[] args) : this(className, true)
        {
            Console.WriteLine("Java: new " + Describe(className, args));
        }

        static string Describe(string member, object[] args)
        {
            return member + "(" + string.Join(", ", args) + ")";
        }

        public override string ToString()
        {
            return m_name;
        }

        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine("Java: " + Describe(m_name + "." + methodName, args));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return (T)(object)new AndroidJavaObject(Describe(m_name + "." + methodName, args), true);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Call<T>(methodName, args);
        }

        /// <summary>
        /// A string field gives its own name.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            return (T)(typeof(T) == typeof(string) ? fieldName : (object)new AndroidJavaObject(m_name + "." + fieldName, true));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
        }
    }
}
