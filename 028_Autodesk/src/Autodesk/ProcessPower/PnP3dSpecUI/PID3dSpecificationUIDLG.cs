/*
 * Holds a yes/no flag for updating parts, a chosen long-description source and a list of items,
 * all as one return value. LongDescType acts as a closed set of two shared instances, so its
 * values are told apart by reference.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    /// <summary>
    /// Long Description Type. 
    /// </summary>
    public class LongDescType
    {
        public static LongDescType FromSpec = new LongDescType( );
        public static LongDescType FromPart = new LongDescType( );

        /// <summary>
        /// Being private, this constructor keeps FromSpec and FromPart the only instances, which
        /// makes reference equality enough to tell them apart.
        /// </summary>
        private LongDescType( ) {}
    }

    /// <summary>
    /// Return Value for PnP3dSpecCheckDlg.
    /// </summary>
    public class PnP3dSpecCheckValue
    {
        private bool m_bUpdatePartsEnabled;
        private LongDescType m_descType;
        private ArrayList m_item;

        /// <summary>
        /// The U1 marshalling passes the bool across interop as a single byte; the item list always
        /// starts out empty.
        /// </summary>
        public PnP3dSpecCheckValue( [MarshalAs( UnmanagedType.U1 )] bool bUpdatePartsEnabled, LongDescType descType )
        {
            m_bUpdatePartsEnabled = bUpdatePartsEnabled;
            m_descType            = descType;
            m_item                = new ArrayList( );
        }

        public bool IsUpdatePartsEnabled
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get
            {
                return m_bUpdatePartsEnabled;
            }
            [param: MarshalAs( UnmanagedType.U1 )]
            set
            {
                m_bUpdatePartsEnabled = value;
            }
        }

        public LongDescType DescriptionType
        {
            get
            {
                return m_descType;
            }
            set
            {
                m_descType = value;
            }
        }

        /// <summary>
        /// With no setter, callers add to the list this object created rather than replacing it.
        /// </summary>
        public ArrayList Items
        {
            get
            {
                return m_item;
            }
        }
    }
}
