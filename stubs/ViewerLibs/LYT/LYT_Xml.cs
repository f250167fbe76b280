// Replaces the missing layout library (namespace LYT), file part: the XML form of a static layout, dynamic layout
// or layout sequence as stored in the layout folders (see VIO_DirectoryMngr). Reading a written item gives back the
// same values.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ViewerComm.CMN;

namespace LYT
{
    internal static class LYT_Xml
    {
        internal const int TypeLayout = 0, TypeDynamic = 1, TypeSequence = 2;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>The directory type of an item: 0 layout, 1 dynamic layout, 2 sequence.</summary>
        internal static int TypeOf(object item) { return item is LYT_LayoutSequence ? TypeSequence : item is LYT_DynamicLayout ? TypeDynamic : TypeLayout; }

        private static string D(double v) { return v.ToString("R", Inv); }
        private static double D(XElement e, string a) { double v; return double.TryParse((string)e.Attribute(a), NumberStyles.Float, Inv, out v) ? v : 0; }
        private static int I(XElement e, string a) { int v; return int.TryParse((string)e.Attribute(a), NumberStyles.Integer, Inv, out v) ? v : 0; }
        private static bool B(XElement e, string a) { return (string)e.Attribute(a) == "true"; }
        private static string S(XElement e, string a) { return (string)e.Attribute(a) ?? string.Empty; }
        private static string T(DateTime t) { return t.ToString("o", Inv); }
        private static DateTime T(XElement e, string a) { DateTime t; return DateTime.TryParse((string)e.Attribute(a), Inv, DateTimeStyles.RoundtripKind, out t) ? t : default(DateTime); }
        private static TEnum E<TEnum>(XElement e, string a, TEnum dflt) where TEnum : struct { TEnum v; return Enum.TryParse((string)e.Attribute(a), out v) ? v : dflt; }
        private static string L(bool b) { return b ? "true" : "false"; }

        internal static XElement PathToXml(LYT_LogicalPath p) { return new XElement("LogicalPath", (p ?? new LYT_LogicalPath()).Names.Select(n => new XElement("Part", n))); }
        internal static LYT_LogicalPath PathFromXml(XElement e)
        {
            return LYT_LogicalPathBuilder.CreateInvariantLogicalPath(e == null ? new string[0] : e.Elements("Part").Select(x => x.Value).ToArray());
        }

        internal static string Write(object item)
        {
            XElement root;
            LYT_LayoutSequence seq = item as LYT_LayoutSequence;
            if (seq != null)
            {
                root = new XElement("LayoutSequence", new XAttribute("name", seq.Name), new XAttribute("current", seq.CurrentElement), PathToXml(seq.LogicalPath),
                    seq.LayoutSeqElemList.Select(el => new XElement("Element", new XAttribute("name", el.LayoutName), new XAttribute("duration", el.Duration),
                        new XAttribute("opqDataId", el.OpqDataId), PathToXml(el.LogicalPath))));
                return root.ToString();
            }
            LYT_Layout l = (LYT_Layout)item;
            root = new XElement(l is LYT_DynamicLayout ? "DynamicLayout" : "Layout", new XAttribute("name", l.Name), PathToXml(l.LogicalPath),
                new XElement("Grid", new XAttribute("type", l.Grid.Type), new XAttribute("aspectRatio", l.Grid.AspectRatio),
                    new XAttribute("width", l.Grid.Size.Width), new XAttribute("height", l.Grid.Size.Height)),
                new XElement("Background", new XAttribute("name", l.Background.Name ?? ""), new XAttribute("physicalName", l.Background.PhysicalName ?? ""),
                    new XAttribute("physicalPath", l.Background.PhysicalPath ?? ""), new XAttribute("saved", L(l.Background.IsSaved))),
                l.VideoWindowList.Select(WriteVW),
                l.VideoFormatList.Select(kv => new XElement("Format", new XAttribute("key", kv.Key), new XAttribute("value", kv.Value))),
                l.ResolutionList.Select(kv => new XElement("Resolution", new XAttribute("key", kv.Key), new XAttribute("value", kv.Value))));
            LYT_StaticLayout st = l as LYT_StaticLayout;
            if (st != null)
            {
                root.Add(new XElement("Playback", new XAttribute("option", st.PlaybackOption), new XAttribute("startTime", T(st.StartTimeForVideoWindows))));
                root.Add(st.ListeningList.Select(kv => new XElement("Listening", new XAttribute("key", kv.Key), new XAttribute("value", L(kv.Value)))));
            }
            LYT_DynamicLayout dy = l as LYT_DynamicLayout;
            if (dy != null)
                root.Add(new XElement("Rules", new XAttribute("match", dy.MatchFlag), new XAttribute("duration", dy.Duration), new XAttribute("timeout", L(dy.TimeoutFlag)),
                    dy.RuleList.Select(r => new XElement("Rule", new XAttribute("prop", r.Prop ?? ""), new XAttribute("oper", r.Oper ?? ""),
                        new XAttribute("criteria", r.Criteria ?? ""), new XAttribute("info", r.Info ?? "")))));
            return root.ToString();
        }

        private static XElement WriteVW(LYT_VideoWindow v)
        {
            return new XElement("VideoWindow", new XAttribute("id", v.Id), new XAttribute("ssgId", v.SsgID ?? ""), new XAttribute("ssgName", v.SsgName ?? ""),
                new XAttribute("cameraId", v.CameraID ?? ""), new XAttribute("host", v.HostName ?? ""), new XAttribute("port", v.Port),
                new XAttribute("mainWindowId", v.MainWindowId ?? ""), new XAttribute("x", D(v.Position.X)), new XAttribute("y", D(v.Position.Y)),
                new XAttribute("width", D(v.VideoSize.Width)), new XAttribute("height", D(v.VideoSize.Height)),
                new XAttribute("resolution", v.Resolution), new XAttribute("format", v.VideoFormat), new XAttribute("mode", v.Mode),
                new XAttribute("timeCode", T(v.TimeCode)), new XAttribute("startTime", T(v.StartTime)),
                new XAttribute("callout", L(v.IsCalloutMode)), new XAttribute("large", L(v.IsLarge)),
                new XAttribute("largeWidth", D(v.LargeVWWidth)), new XAttribute("largeHeight", D(v.LargeVWHeight)),
                new XAttribute("smallWidth", D(v.SmallVWWidth)), new XAttribute("smallHeight", D(v.SmallVWHeight)),
                new XAttribute("pointerX", D(v.PointerPosX)), new XAttribute("pointerY", D(v.PointerPosY)));
        }

        private static LYT_VideoWindow ReadVW(XElement e)
        {
            return new LYT_VideoWindow(I(e, "id"), S(e, "cameraId"), new Position(D(e, "x"), D(e, "y")))
            {
                SsgID = S(e, "ssgId"), SsgName = S(e, "ssgName"), HostName = S(e, "host"), Port = I(e, "port"), MainWindowId = S(e, "mainWindowId"),
                VideoSize = new VwrSize { Width = D(e, "width"), Height = D(e, "height") },
                Resolution = E(e, "resolution", VVM.VWResolutionType.USE_DEFAULT), VideoFormat = E(e, "format", VVM.VideoFormatType.USE_DEFAULT),
                Mode = E(e, "mode", VWMode.Live), TimeCode = T(e, "timeCode"), StartTime = T(e, "startTime"),
                IsCalloutMode = B(e, "callout"), IsLarge = B(e, "large"), LargeVWWidth = D(e, "largeWidth"), LargeVWHeight = D(e, "largeHeight"),
                SmallVWWidth = D(e, "smallWidth"), SmallVWHeight = D(e, "smallHeight"), PointerPosX = D(e, "pointerX"), PointerPosY = D(e, "pointerY")
            };
        }

        /// <summary>The layout or sequence of a file's text; null when the text is not one.</summary>
        internal static object Read(string xml)
        {
            XElement root;
            try { root = XElement.Parse(xml); } catch (Exception) { return null; }
            if (root.Name == "LayoutSequence")
            {
                LYT_LayoutSequence seq = new LYT_LayoutSequence { Name = S(root, "name"), LogicalPath = PathFromXml(root.Element("LogicalPath")) };
                int i = 0;
                foreach (XElement el in root.Elements("Element"))
                    seq.LayoutSeqElemList.Add(new LYT_LayoutSeqElement(S(el, "name"), PathFromXml(el.Element("LogicalPath")), I(el, "duration"), I(el, "opqDataId")) { Order = i++ });
                seq.CurrentElement = Math.Min(I(root, "current"), seq.LayoutSeqElemList.Count - 1);
                return seq;
            }
            LYT_Layout l;
            if (root.Name == "Layout") l = new LYT_StaticLayout();
            else if (root.Name == "DynamicLayout") l = new LYT_DynamicLayout();
            else return null;
            l.Name = S(root, "name");
            l.LogicalPath = PathFromXml(root.Element("LogicalPath"));
            XElement g = root.Element("Grid");
            if (g != null)
            {
                l.Grid.Type = E(g, "type", GridType.GridType_None);
                l.Grid.AspectRatio = E(g, "aspectRatio", AspectRatioType.FourThree);
                l.Grid.Size = new System.Drawing.Size(I(g, "width"), I(g, "height"));
            }
            XElement b = root.Element("Background");
            if (b != null)
            {
                l.Background.Name = S(b, "name"); l.Background.PhysicalName = S(b, "physicalName");
                l.Background.PhysicalPath = S(b, "physicalPath"); l.Background.IsSaved = B(b, "saved");
            }
            foreach (XElement v in root.Elements("VideoWindow")) l.VideoWindowList.Add(ReadVW(v));
            foreach (XElement f in root.Elements("Format")) l.VideoFormatList[S(f, "key")] = E(f, "value", VVM.VideoFormatType.USE_DEFAULT);
            foreach (XElement r in root.Elements("Resolution")) l.ResolutionList[S(r, "key")] = E(r, "value", VVM.VWResolutionType.USE_DEFAULT);
            LYT_StaticLayout st = l as LYT_StaticLayout;
            XElement p = root.Element("Playback");
            if (st != null && p != null)
            {
                st.PlaybackOption = E(p, "option", PlaybackType.ShowLive);
                st.StartTimeForVideoWindows = T(p, "startTime");
            }
            if (st != null) foreach (XElement x in root.Elements("Listening")) st.ListeningList[S(x, "key")] = B(x, "value");
            LYT_DynamicLayout dy = l as LYT_DynamicLayout;
            XElement rules = root.Element("Rules");
            if (dy != null && rules != null)
            {
                dy.MatchFlag = E(rules, "match", DynamicLytCondType.ALL);
                dy.Duration = I(rules, "duration");
                dy.TimeoutFlag = B(rules, "timeout");
                foreach (XElement r in rules.Elements("Rule"))
                    dy.RuleList.Add(new DynamicLytRule { Prop = S(r, "prop"), Oper = S(r, "oper"), Criteria = S(r, "criteria"), Info = S(r, "info") });
            }
            return l;
        }
    }
}
