/*
 * Wraps an engine handle, an object-context handle and four callbacks, and forwards object
 * queries, net queries, deletion and operation end to those callbacks with the engine handle as
 * first argument. A design verificator can be attached later, but reading DesignVerificator before
 * SetDesignVerificator has run throws.
 */
using FGLOBAL;
using Microsoft.FSharp.Core;
using System;

namespace FENGINE;

[Serializable]
public class CFEngine
{
    /// <summary>
    /// Passed unchanged as the first argument of each callback call in this class.
    /// </summary>
    internal IntPtr EngineHandle;
    internal IntPtr ObjectContext;
    internal Engine_GetObjectsDelegate GetObjectsCallback;
    internal Engine_GetNetsDelegate GetNetsCallback;
    internal Engine_EndOpGeneralDelegate EndOpGeneralCallback;
    internal Engine_DeleteObjectDelegate DeleteObjectCallback;
    /// <summary>
    /// Stays null until SetDesignVerificator runs, because F# represents None as null; the getter
    /// relies on that null test.
    /// </summary>
    internal FSharpOption<CFDesignVerificator> m_DesignVerificator;

    public CFEngine(IntPtr engine, IntPtr object_context, Engine_GetObjectsDelegate get_objects, Engine_GetNetsDelegate get_nets, Engine_EndOpGeneralDelegate end_op_general, Engine_DeleteObjectDelegate delete_object)
    {
        EngineHandle = engine;
        ObjectContext = object_context;
        GetObjectsCallback = get_objects;
        GetNetsCallback = get_nets;
        EndOpGeneralCallback = end_op_general;
        DeleteObjectCallback = delete_object;
    }

    public void SetDesignVerificator(CFDesignVerificator verificator)
    {
        // Some(null) is a non-null option, so passing null here makes the getter return null
        // instead of throwing.
        m_DesignVerificator = FSharpOption<CFDesignVerificator>.Some(verificator);
    }

    public CFDesignVerificator DesignVerificator
    {
        get
        {
            var res = m_DesignVerificator;
            if (res == null)
                throw new Exception("Design verificator not attached");
            return res.Value;
        }
    }

    public CFEngineObject[] GetObjects(EngineObjectType type)
    {
        return GetObjectsCallback(EngineHandle, (int)type);
    }

    public CFEngineNet[] GetNets()
    {
        return GetNetsCallback(EngineHandle);
    }

    public void DeleteObject(IntPtr obj)
    {
        DeleteObjectCallback(EngineHandle, obj);
    }

    /// <summary>
    /// Closes the current editing operation in the native engine (one undo step).
    /// </summary>
    public void EndOpGeneral()
    {
        EndOpGeneralCallback(EngineHandle);
    }

}
