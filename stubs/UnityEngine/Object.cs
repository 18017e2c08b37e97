// Stand-in for the Unity engine: the base of every engine object, with Instantiate's copy of a
// hierarchy, delayed destruction and the null test that treats a destroyed object as null.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool m_IsDestroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        internal static bool IsNull(Object Item)
        {
            return ReferenceEquals(Item, null) || Item.m_IsDestroyed;
        }

        public static bool operator ==(Object Left, Object Right)
        {
            return IsNull(Left) ? IsNull(Right) : !IsNull(Right) && ReferenceEquals(Left, Right);
        }

        public static bool operator !=(Object Left, Object Right)
        {
            return !(Left == Right);
        }

        public override bool Equals(object Other)
        {
            return ReferenceEquals(this, Other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T Original, Vector3 Position, Quaternion Rotation) where T : Object
        {
            return Instantiate(Original, Position, Rotation, null);
        }

        /// <summary>
        /// Clones the hierarchy of Original, then points every reference into that hierarchy at its
        /// counterpart in the clone; references outside it, such as assets, are kept.
        /// </summary>
        public static T Instantiate<T>(T Original, Vector3 Position, Quaternion Rotation, Transform Parent) where T : Object
        {
            GameObject Source = Original as GameObject ?? ((Component) (Object) Original).gameObject;
            var Counterparts = new Dictionary<Object, Object>();
            GameObject Clone = Source.CloneHierarchy(Counterparts);
            foreach (var Pair in Counterparts)
                if (Pair.Key is Component && !(Pair.Key is Transform))
                    CopyFields(Pair.Key, Pair.Value, Counterparts);

            Clone.name = Source.name + "(Clone)";
            Clone.transform.SetParent(Parent, false);
            Clone.transform.position = Position;
            Clone.transform.rotation = Rotation;
            if (Clone.activeInHierarchy)
                Clone.WakeHierarchy();
            return (T) Counterparts[Original];
        }

        private static void CopyFields(object Source, object Target, Dictionary<Object, Object> Counterparts)
        {
            for (Type Current = Source.GetType(); Current != typeof(Component) && Current != typeof(MonoBehaviour); Current = Current.BaseType)
                foreach (FieldInfo Field in Current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    Field.SetValue(Target, Remap(Field.GetValue(Source), Counterparts));
        }

        private static object Remap(object Value, Dictionary<Object, Object> Counterparts)
        {
            if (Value is Object Item)
                return Counterparts.TryGetValue(Item, out Object Counterpart) ? Counterpart : Item;
            if (Value is Array Items)
            {
                var Copy = (Array) Items.Clone();
                for (int Index = 0; Index < Copy.Length; Index++)
                    Copy.SetValue(Remap(Items.GetValue(Index), Counterparts), Index);
                return Copy;
            }
            // A boxed [Serializable] struct is already a copy, so its fields are remapped in place.
            if (Value != null && Value.GetType().IsValueType && Value.GetType().IsDefined(typeof(SerializableAttribute), false))
                foreach (FieldInfo Field in Value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    Field.SetValue(Value, Remap(Field.GetValue(Value), Counterparts));
            return Value;
        }

        /// <summary>
        /// Takes effect at the end of the frame; until then the object is still alive.
        /// </summary>
        public static void Destroy(Object Item)
        {
            if (!IsNull(Item))
                EngineLoop.s_PendingDestroys.Add(Item);
        }

        public static void DontDestroyOnLoad(Object Target)
        {
            Transform Root = (Target as GameObject ?? ((Component) Target).gameObject).transform;
            while (Root.m_Parent != null)
                Root = Root.m_Parent;
            Root.gameObject.m_IsKeptOnLoad = true;
        }

        internal virtual void DestroyNow()
        {
            m_IsDestroyed = true;
        }
    }
}
