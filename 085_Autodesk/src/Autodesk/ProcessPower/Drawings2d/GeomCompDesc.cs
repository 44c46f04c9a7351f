/*
 * Pairs an AutoCAD entity with an optional info object; Close disposes the entity, and disposes
 * the info object if it implements IDisposable, then nulls both fields.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Drawings2d
{
  public struct GeomCompDesc
  {
      public Entity               m_geomElement;
      public Object               m_info;

      public GeomCompDesc( Entity geomElement, Object m_info)
      {
          m_geomElement = geomElement;
          this.m_info = m_info;
      }

      /// <summary>
      /// As this is a struct, Close nulls the fields only on the copy it runs on.
      /// </summary>
      public void Close()
      {
          if ( null != m_geomElement )
          {
              m_geomElement.Dispose();
              m_geomElement = null;
          }

          if ( null != m_info )
          {
              IDisposable disposable = m_info as IDisposable;
              if ( null != disposable )
              {
                  disposable.Dispose();
              }
              m_info = null;
          }
      }
  }
}
