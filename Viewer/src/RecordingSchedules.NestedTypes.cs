/*
 * Holds the value types that describe schedule changes per storage server group (by camera,
 * schedule and tab, or by special id) and the special schedule lists per group. It also adds the
 * mouse handlers to the styles used for the camera list items and camera schedule items. All the
 * structs are plain holders with public get/set properties. Being value types, they are copied
 * whenever they are assigned or read back from a collection.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Input;

namespace Viewer 
{
    /// <summary>
    /// Interaction logic for RecordingSchedules.xaml
    /// </summary>
    public sealed partial class RecordingSchedules : Window, IDisposable
    {
        /// <summary>
        /// Because this is a struct, changing a property on a copy (for example one unboxed from an
        /// ArrayList) leaves the stored original unchanged, so the changed copy must be stored
        /// again.
        /// </summary>
        private struct SchedUpdateInfo {
            private string m_ssgId;
            private string m_camId;
            private string m_schedId;
            private int m_tab;
            private VCM.VCM_UpdateType m_updateType;

            /// <summary>
            /// Every field is set here; the default struct value instead has null ids, zero for Tab
            /// and the zero value of the update type.
            /// </summary>
            public SchedUpdateInfo(string ssgId, string camId, string schedId, int tab, VCM.VCM_UpdateType updateType) {
                m_ssgId = ssgId;
                m_camId = camId;
                m_schedId = schedId;
                m_tab = tab;
                m_updateType = updateType;
            }

            public string SsgId {
                get { return m_ssgId; }
                set { m_ssgId = value; }
            }

            public string CamId {
                get { return m_camId; }
                set { m_camId = value; }
            }

            public string SchedId {
                get { return m_schedId; }
                set { m_schedId = value; }
            }

            public int Tab {
                get { return m_tab; }
                set { m_tab = value; }
            }

            public VCM.VCM_UpdateType UpdateType {
                get { return m_updateType; }
                set { m_updateType = value; }
            }
        }

        /// <summary>
        /// Same pattern as SchedUpdateInfo, but a special schedule is identified by group id and
        /// special id only, with no camera, schedule or tab.
        /// </summary>
        private struct SchedTypeUpdateInfo {
            private string m_ssgId;
            private string m_specialId;
            private VCM.VCM_UpdateType m_updateType;

            public SchedTypeUpdateInfo(string ssgId, string specialId, VCM.VCM_UpdateType updateType) {
                m_ssgId = ssgId;
                m_specialId = specialId;
                m_updateType = updateType;
            }

            public string SsgId {
                get { return m_ssgId; }
                set { m_ssgId = value; }
            }

            public string SpecialId {
                get { return m_specialId; }
                set { m_specialId = value; }
            }

            public VCM.VCM_UpdateType UpdateType {
                get { return m_updateType; }
                set { m_updateType = value; }
            }
        }

        /// <summary>
        /// Has no constructor, so a default instance has a null SpecialObjectList that must be
        /// assigned before items are added; its elements are untyped and must be cast when read.
        /// </summary>
        private struct SsgSpecialSched {
            private string m_ssgId;
            private ArrayList m_specialObjectList;

            public string SsgId {
                get { return m_ssgId; }
                set { m_ssgId = value; }
            }

            public ArrayList SpecialObjectList {
                get { return m_specialObjectList; }
                set { m_specialObjectList = value; }
            }
        }

        /// <summary>
        /// Pairs a group id with a schedule id; both are null until set.
        /// </summary>
        private struct SsgSchedId {
            private string m_ssgId;
            private string m_schedId;

            public string SsgId {
                get { return m_ssgId; }
                set { m_ssgId = value; }
            }

            public string SchedId {
                get { return m_schedId; }
                set { m_schedId = value; }
            }
        }

        /// <summary>
        /// Parameterless void signatures, so any method with no arguments and no result can be
        /// wrapped and invoked through them.
        /// </summary>
        private delegate void RefreshDelegate();
        private delegate void UpdateSchedGridDelegate();

        // Handlers used by the style of the camera list items
        private void AddCamListItemEventSetters(Style style) {
            style.Setters.Add(new EventSetter(UIElement.MouseWheelEvent, new MouseWheelEventHandler(OnCamlistMouseWheel)));
            // The tunnelling Preview event reaches this handler before any child element can mark
            // the right click handled.
            style.Setters.Add(new EventSetter(UIElement.PreviewMouseRightButtonDownEvent, new MouseButtonEventHandler(OnCamItemRightClick)));
            style.Setters.Add(new EventSetter(UIElement.MouseEnterEvent, new MouseEventHandler(OnCamItemMouseEnter)));
            style.Setters.Add(new EventSetter(UIElement.MouseLeaveEvent, new MouseEventHandler(OnCamItemMouseLeave)));
        }

        // Handlers used by the style of the camera schedule items
        private void AddCamSchedItemEventSetters(Style style) {
            style.Setters.Add(new EventSetter(UIElement.MouseWheelEvent, new MouseWheelEventHandler(OnCamSchedMouseWheel)));
            style.Setters.Add(new EventSetter(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnCamSchedLeftButtonUp)));
            // Left button down uses the tunnelling Preview event, so it still fires if a child
            // handles the click, while the button up handler above uses the bubbling event and is
            // skipped if a child marks it handled.
            style.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(OnCamSchedLeftButtonDown)));
            style.Setters.Add(new EventSetter(UIElement.MouseRightButtonUpEvent, new MouseButtonEventHandler(OnCamSchedRightButtonUp)));
            style.Setters.Add(new EventSetter(UIElement.MouseMoveEvent, new MouseEventHandler(OnCamSchedMouseMove)));
            style.Setters.Add(new EventSetter(UIElement.MouseLeaveEvent, new MouseEventHandler(OnCamSchedMouseLeave)));
            style.Setters.Add(new EventSetter(UIElement.MouseEnterEvent, new MouseEventHandler(OnCamSchedMouseEnter)));
        }
    }
}
