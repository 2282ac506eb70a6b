/*
 * A base Unity component for model parts that holds a params record, model control, debug level,
 * name and type, all set from outside. As a ControlDataInterface it reports no channels and zero
 * data.
 */
using System.Net.Sockets;
using UnityEngine;


public class PhysicsPart: MonoBehaviour, ControlDataInterface
{
  private ParamsRecord pr_;

  private ModelControl mctx_;

  private float debug_;

  private string name_ = string.Empty;
  private string type_ = string.Empty;

  public PhysicsPart() 
  {
  }

  public ModelControl mctx
  {
    get
    {
      return mctx_;
    }

    set
    {
      mctx_ = value;
    }
  }



  public float debug
  {
    get
    {
      return debug_;
    }

    set
    {
      debug_ = value;
    }
  }
  
  /// <summary>
  /// This hides the inherited Unity object name, so part matching uses the stored value.
  /// </summary>
  public string name
  {
    get
    {
      return name_;
    }

    set
    {
      name_ = value;
    }
  }
  
  public string type
  {
    get
    {
      return type_;
    }

    set
    {
      type_ = value;
    }
  }

  public ParamsRecord pr
  {
    get
    {
      return pr_;
    }

    set
    {
      pr_ = value;
    }
  }
  
  public float getNumberOfChannels()
  {
    return 0;
  }

   public float getControlData(float channel)
  {
    return 0;
  }



}
