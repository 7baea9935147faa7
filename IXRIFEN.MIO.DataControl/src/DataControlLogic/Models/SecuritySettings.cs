/*
 * Plain data holders for security and per-tab visibility settings; none of the types holds logic,
 * and SpecialSetting and Setting carry the same two members.
 */
using System.Collections.Generic;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    public class SecuritySettings
    {
        public bool EnableSecurity { get; set; }

        public List<SpecialSetting> SpecialSettings { get; set; }
    }

    public class SpecialSetting
    {
        public string FunctionName { get; set; }

        public bool Enable { get; set; }
    }

    public class Setting
    {
        public string FunctionName { get; set; }

        public bool Enable { get; set; }
    }

    public class TabSetting
    {
        public DataControl.Models.TabName TabName { get; set; }

        /// <summary>
        /// Four independent flags, one per combination of offline or online and view or edit.
        /// </summary>
        public bool OfflineVisible { get; set; }

        public bool OnlineVisible { get; set; }

        public bool OfflineEditable { get; set; }

        public bool OnlineEditable { get; set; }

        public Visible Visible { get; set; }
    }
}
