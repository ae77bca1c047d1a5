// Stand-in for the Windows Runtime interop layer (activation, object references, marshaling helpers) on machines without
// Windows. An activated runtime class is the class <namespace>.Implementation.<name> of the projected type's assembly,
// held through a GCHandle; interface calls reach it through the ABI.<interface> helper of the projected interface.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace WinRT
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class WindowsRuntimeTypeAttribute : Attribute
    {
        public WindowsRuntimeTypeAttribute(string sourceMetadata = null) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProjectedRuntimeClassAttribute : Attribute
    {
        public ProjectedRuntimeClassAttribute(string defaultInterfaceProperty) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ObjectReferenceWrapperAttribute : Attribute
    {
        public ObjectReferenceWrapperAttribute(string objectReferenceField) { }
    }

    /// <summary>
    /// The IInspectable interface identity, which projected classes leave to the runtime.
    /// </summary>
    [Guid("AF86E2E0-B12D-4C6A-9C5A-D7AA65101E90")]
    public sealed class IInspectable
    {
    }

    /// <summary>
    /// A reference to an activated object; ThisPtr is a GCHandle of it.
    /// </summary>
    public class IObjectReference
    {
        private readonly GCHandle m_handle;

        public IObjectReference(object target)
        {
            m_handle = GCHandle.Alloc(target);
        }

        public nint ThisPtr => GCHandle.ToIntPtr(m_handle);

        public object Target => m_handle.Target;

        /// <summary>
        /// The same object answers every interface it implements.
        /// </summary>
        public IObjectReference As<T>(Guid iid)
        {
            // CsWinRT would query the native object and hand back a new reference for that
            // interface, whereas here the same reference comes back.
            return Implements(iid) ? this : throw new InvalidCastException(iid.ToString());
        }

        public int TryAs(Guid iid, out nint ppv)
        {
            ppv = Implements(iid) ? ThisPtr : (nint)0;
            return ppv != 0 ? 0 : unchecked((int)0x80004002); // S_OK or E_NOINTERFACE
        }

        public nint GetRef() => ThisPtr;

        private bool Implements(Guid iid)
        {
            return Target.GetType().GetInterfaces().Any(i => i.GUID == iid);
        }
    }

    /// <summary>
    /// A projected object: casts to a projected interface are answered by its ABI helper interface.
    /// </summary>
    public interface IWinRTObject : IDynamicInterfaceCastable
    {
        bool HasUnwrappableNativeObject { get; }
        IObjectReference NativeObject { get; }
        ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> QueryInterfaceCache { get; }
        ConcurrentDictionary<RuntimeTypeHandle, object> AdditionalTypeData { get; }

        bool IDynamicInterfaceCastable.IsInterfaceImplemented(RuntimeTypeHandle interfaceType, bool throwIfNotImplemented)
        {
            bool bImplemented = Type.GetTypeFromHandle(interfaceType).GetHelperType() != null;
            if (!bImplemented && throwIfNotImplemented)
            {
                throw new InvalidCastException(Type.GetTypeFromHandle(interfaceType).FullName);
            }
            return bImplemented;
        }

        RuntimeTypeHandle IDynamicInterfaceCastable.GetInterfaceImplementation(RuntimeTypeHandle interfaceType)
        {
            return Type.GetTypeFromHandle(interfaceType).GetHelperType().TypeHandle;
        }
    }

    /// <summary>
    /// Wraps an object reference as the one interface it is cast to.
    /// </summary>
    public sealed class SingleInterfaceOptimizedObject : IWinRTObject
    {
        private readonly IObjectReference m_objRef;

        public SingleInterfaceOptimizedObject(Type type, IObjectReference objRef)
        {
            m_objRef = objRef;
        }

        public bool HasUnwrappableNativeObject => true;
        public IObjectReference NativeObject => m_objRef;
        public ConcurrentDictionary<RuntimeTypeHandle, IObjectReference> QueryInterfaceCache { get; } = new ConcurrentDictionary<RuntimeTypeHandle, IObjectReference>();
        public ConcurrentDictionary<RuntimeTypeHandle, object> AdditionalTypeData { get; } = new ConcurrentDictionary<RuntimeTypeHandle, object>();
    }

    public static class TypeExtensions
    {
        /// <summary>
        /// The ABI helper of a projected type: ABI.&lt;full name&gt; in the same assembly, or null.
        /// </summary>
        public static Type GetHelperType(this Type type)
        {
            return type.Assembly.GetType("ABI." + type.FullName);
        }
    }

    public static class GuidGenerator
    {
        public static Guid GetIID(Type type) => type.GUID;
    }

    /// <summary>
    /// Activates the runtime class T by creating its implementation class.
    /// </summary>
    public static class ActivationFactory<T>
    {
        public static IObjectReference ActivateInstance<I>()
        {
            // Builds the managed Implementation class by reflection and throws when it is missing,
            // whereas CsWinRT asks the Windows Runtime for the class's activation factory.
            Type implementation = typeof(T).Assembly.GetType(typeof(T).Namespace + ".Implementation." + typeof(T).Name, true);
            return new IObjectReference(Activator.CreateInstance(implementation, true));
        }
    }

    /// <summary>
    /// Keeps the projected wrapper of each activated object, so a pointer maps back to its wrapper.
    /// </summary>
    public static class ComWrappersSupport
    {
        internal static readonly ConcurrentDictionary<nint, object> s_wrappers = new ConcurrentDictionary<nint, object>();

        public static void RegisterObjectForInterface(object obj, nint thisPtr)
        {
            s_wrappers[thisPtr] = obj;
        }
    }

    public static class ComWrappersHelper
    {
        /// <summary>
        /// Empty in this stub, whereas in CsWinRT this call sets up reference tracking for the new
        /// object.
        /// </summary>
        public static void Init(IObjectReference objRef, bool addRefFromTrackerSource = true)
        {
        }
    }

    public static class MarshalInspectable<T>
    {
        public static T FromAbi(nint ptr)
        {
            return ComWrappersSupport.s_wrappers.TryGetValue(ptr, out object wrapper) ? (T)wrapper : default;
        }

        public static IObjectReference CreateMarshaler(T obj, bool unwrapObject = true)
        {
            return ((IWinRTObject)obj).NativeObject;
        }

        /// <summary>
        /// Does nothing here, whereas CsWinRT disposes the object reference it is given.
        /// </summary>
        public static void DisposeMarshaler(IObjectReference objRef)
        {
        }

        /// <summary>
        /// Does nothing here, whereas CsWinRT releases the ABI pointer it is given.
        /// </summary>
        public static void DisposeAbi(nint ptr)
        {
        }

        public static void DisposeAbiArray(object box)
        {
            if (box is ValueTuple<int, nint> abi && abi.Item2 != 0)
            {
                Marshal.FreeHGlobal(abi.Item2);
            }
        }
    }

    public static class MarshalInterfaceHelper<T>
    {
        public class MarshalerArray
        {
            public IObjectReference[] m_marshalers;
        }

        public static nint GetAbi(IObjectReference objRef) => objRef.ThisPtr;

        public static MarshalerArray CreateMarshalerArray(T[] array, Func<T, IObjectReference> createMarshaler)
        {
            return array is null ? null : new MarshalerArray { m_marshalers = array.Select(createMarshaler).ToArray() };
        }

        public static (int length, nint data) GetAbiArray(object box)
        {
            IObjectReference[] marshalers = ((MarshalerArray)box)?.m_marshalers ?? Array.Empty<IObjectReference>();
            return ToAbi(marshalers.Select(m => m?.ThisPtr ?? (nint)0).ToArray());
        }

        public static T[] FromAbiArray(object box, Func<nint, T> fromAbi)
        {
            var (length, data) = ((int, nint))box;
            List<T> items = new List<T>();
            for (int index = 0; index < length; index++)
            {
                items.Add(fromAbi(Marshal.ReadIntPtr(data, index * IntPtr.Size)));
            }
            return items.ToArray();
        }

        public static (int length, nint data) FromManagedArray(T[] array, Func<T, nint> fromManaged)
        {
            return ToAbi((array ?? Array.Empty<T>()).Select(fromManaged).ToArray());
        }

        public static void DisposeMarshalerArray(MarshalerArray array)
        {
        }

        private static (int length, nint data) ToAbi(nint[] pointers)
        {
            nint data = Marshal.AllocHGlobal(Math.Max(1, pointers.Length) * IntPtr.Size);
            Marshal.Copy(pointers, 0, data, pointers.Length);
            return (pointers.Length, data);
        }
    }
}

namespace WinRT.Interop
{
    public struct IUnknownVftbl
    {
        public nint QueryInterface;
        public nint AddRef;
        public nint Release;
    }
}

namespace Windows.Foundation
{
    /// <summary>
    /// An asynchronous operation of the component; callers await it.
    /// </summary>
    public interface IAsyncOperation<TResult>
    {
        TResult GetResults();
    }
}

namespace System
{
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using global::Windows.Foundation;

    public static class WindowsRuntimeSystemExtensions
    {
        private sealed class TaskOperation<TResult> : IAsyncOperation<TResult>
        {
            public Task<TResult> m_task;

            public TResult GetResults() => m_task.GetAwaiter().GetResult();
        }

        public static IAsyncOperation<TResult> AsAsyncOperation<TResult>(this Task<TResult> source)
        {
            return new TaskOperation<TResult> { m_task = source };
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            // This stub blocks a pool thread in GetResults to await an operation that
            // AsAsyncOperation did not make, whereas the real extension waits for the operation's
            // completion callback.
            return source is TaskOperation<TResult> operation ? operation.m_task.GetAwaiter() : Task.Run(source.GetResults).GetAwaiter();
        }
    }
}
