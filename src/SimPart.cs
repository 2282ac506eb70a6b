/*
 * Base class for simulated parts. It holds a name/type identity, a parameter record, a debug level
 * and a link to a controlling part that supplies channel data. Start reads the input source and
 * debug level from pr, after which findControllingPart binds the first part matching inputName and
 * inputType. The lifecycle and data methods are empty or return 0 so subclasses override only what
 * they need.
 */
using System;
using UnityEngine;

public class SimPart : ControlDataInterface
{
    private ParamsRecord pr_;
    private ModelControl mctx_;
    private float debug_;
    private SimPart controllingPart_;

    private string name_ = string.Empty;
    private string type_ = string.Empty;
    private string inputName_ = string.Empty;
    private string inputType_ = string.Empty;

    public SimPart()
    {
        name_ = "generic_name";
        type_ = "generic_type";
    }

    public SimPart(string t, string n)
    {
        name_ = n;
        type_ = t;
    }

    public string name
    {
        get { return name_; }
        set { name_ = value; }
    }

    public string type
    {
        get { return type_; }
        set { type_ = value; }
    }

    public ParamsRecord pr
    {
        get { return pr_; }
        set { pr_ = value; }
    }

    public ModelControl mctx
    {
        get { return mctx_; }
        set { mctx_ = value; }
    }

    public float debug
    {
        get { return debug_; }
        set { debug_ = value; }
    }

    public string inputName
    {
        get { return inputName_; }
        set { inputName_ = value; }
    }

    public string inputType
    {
        get { return inputType_; }
        set { inputType_ = value; }
    }

    public SimPart controllingPart
    {
        get { return controllingPart_; }
        set { controllingPart_ = value; }
    }

    /// <summary>
    /// These defaults report no channels and 0 for any channel. Parts that supply control data
    /// override them.
    /// </summary>
    public virtual float getNumberOfChannels()
    {
        return 0f;
    }

    public virtual float getControlData(float channel)
    {
        return 0f;
    }

    /// <summary>
    /// Binds the first part whose name and type both equal the stored input name and type. If parts
    /// is null or nothing matches, the previous controllingPart is left unchanged. The cast throws
    /// if the matching part is not a SimPart.
    /// </summary>
    public virtual void findControllingPart(ControlDataInterface[] parts)
    {
        if (debug == 1)
        {
            UnityEngine.Debug.Log("" + "SimPart: findControllingPart:" + "  name=" + name + " inputName,Type=" + inputName_ + " " + inputType_);
        }

        if (parts == null)
        {
            return;
        }

        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i].name == inputName_ && parts[i].type == inputType_)
            {
                controllingPart_ = ((SimPart)(parts[i]));

                if (debug == 1)
                {
                    UnityEngine.Debug.Log("" + "SimPart: findControllingPart: FOUND! " + "name=" + name + " " + type + " cpart name,type=" + parts[i].name + " " + parts[i].type);
                }

                break;
            }
            else
            {
                if (debug == 1)
                {
                    UnityEngine.Debug.Log("" + "conrtrolling Part looked for for " + name + " in " + parts[i].name + " " + parts[i].type);
                }
            }
        }
    }

    public virtual void Awake()
    {
    }

    /// <summary>
    /// Current values are passed as defaults for the reads. pr must be assigned before this runs,
    /// or the property access throws NullReferenceException.
    /// </summary>
    public virtual void Start()
    {
        inputName_ = pr.getParamVal(inputName_, "inputName");
        inputType_ = pr.getParamVal(inputType_, "inputType");
        debug = pr.getParamNum(debug, "debug");
    }

    public virtual void Update(float dt)
    {
    }

    public virtual void FixedUpdate(float fdt)
    {
    }

    public virtual void Close()
    {
    }
}
