namespace Autodesk.ProcessPower.ProjectManager
{
    using Autodesk.ProcessPower.PlantInstance;

    public class PainterStyleEventArgs
    {
        private string m_styleName;
        private PainterStyleOperation m_operationType;

        public PainterStyleEventArgs(string strStyleName)
        {
            this.m_styleName = strStyleName;
            this.m_operationType = PainterStyleOperation.None;
        }

        public PainterStyleEventArgs(PainterStyleOperation operation, string styleName)
        {
            this.m_operationType = operation;
            this.m_styleName = styleName;
        }

        public string StyleName
        {
            get => 
                this.m_styleName;
            set => 
                this.m_styleName = value;
        }

        public PainterStyleOperation OpertionType
        {
            get => 
                this.m_operationType;
            set => 
                this.m_operationType = value;
        }
    }

    public class PnIdPartFactory : PnPProjectPartFactory
    {
        public override Project CreateProject(CreateProjectSettings settings)
        {
            return PnIdProject.CreateProject(settings);
        }

        public override Project CreateInstance()
        {
            return new PnIdProject();
        }
    }
}

namespace Autodesk.ProcessPower.PnIdProjectParts
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class LocalResources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal LocalResources()
        {
        }

        internal static string IDS_AUDITMESSAGE1 =>
            ResourceManager.GetString("IDS_AUDITMESSAGE1", resourceCulture);

        internal static string IDS_DEFAULTSTYLEDESCRIPTIONSERVICE =>
            ResourceManager.GetString("IDS_DEFAULTSTYLEDESCRIPTIONSERVICE", resourceCulture);

        internal static string IDS_DEFAULTSTYLEDESCRIPTIONSIZE =>
            ResourceManager.GetString("IDS_DEFAULTSTYLEDESCRIPTIONSIZE", resourceCulture);

        internal static string IDS_DEFAULTSTYLENAMESERVICE =>
            ResourceManager.GetString("IDS_DEFAULTSTYLENAMESERVICE", resourceCulture);

        internal static string IDS_DEFAULTSTYLENAMESIZE =>
            ResourceManager.GetString("IDS_DEFAULTSTYLENAMESIZE", resourceCulture);

        internal static string IDS_OFF_SPEC_PIPING_COLOR_BY =>
            ResourceManager.GetString("IDS_OFF_SPEC_PIPING_COLOR_BY", resourceCulture);

        internal static string IDS_OFF_SPEC_PIPING_STYLE_DESCRIPTION =>
            ResourceManager.GetString("IDS_OFF_SPEC_PIPING_STYLE_DESCRIPTION", resourceCulture);

        internal static string IDS_OFF_SPEC_PIPING_STYLE_NAME =>
            ResourceManager.GetString("IDS_OFF_SPEC_PIPING_STYLE_NAME", resourceCulture);

        internal static string IDS_OFF_SPEC_PIPING_STYLE_VALUE_OFF_SPEC =>
            ResourceManager.GetString("IDS_OFF_SPEC_PIPING_STYLE_VALUE_OFF_SPEC", resourceCulture);

        internal static string IDS_OFF_SPEC_PIPING_STYLE_VALUE_ON_SPEC =>
            ResourceManager.GetString("IDS_OFF_SPEC_PIPING_STYLE_VALUE_ON_SPEC", resourceCulture);

        internal static string PnIdDefaultProjectColumnOrder =>
            ResourceManager.GetString("PnIdDefaultProjectColumnOrder", resourceCulture);

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get => 
                resourceCulture;
            set => 
                resourceCulture = value;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("Autodesk.ProcessPower.PnIdProjectParts.LocalResources", typeof(LocalResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string IDS_PROJECT_MERGE_CATEGORY_GRAPHICALSTYLES =>
            ResourceManager.GetString("IDS_PROJECT_MERGE_CATEGORY_GRAPHICALSTYLES", resourceCulture);

        internal static string IDS_PROJECT_MERGE_CATEGORY_ANNOTATIONSTYLES =>
            ResourceManager.GetString("IDS_PROJECT_MERGE_CATEGORY_ANNOTATIONSTYLES", resourceCulture);

        internal static string IDS_PROJECT_MERGE_CATEGORY_PAINTERSTYLES =>
            ResourceManager.GetString("IDS_PROJECT_MERGE_CATEGORY_PAINTERSTYLES", resourceCulture);

        internal static string IDS_PROJECT_MERGE_CATEGORY_REPORTS =>
            ResourceManager.GetString("IDS_PROJECT_MERGE_CATEGORY_REPORTS", resourceCulture);

        internal static string IDS_PROJECT_MERGE_CATEGORY_SUPPORTFILES =>
            ResourceManager.GetString("IDS_PROJECT_MERGE_CATEGORY_SUPPORTFILES", resourceCulture);

        internal static string IDS_PROJECT_MERGE_CATEGORY_GENERALSETTINGS =>
            ResourceManager.GetString("IDS_PROJECT_MERGE_CATEGORY_GENERALSETTINGS", resourceCulture);

        internal static string IDS_PROJECT_MERGE_STYLE_ERROR =>
            ResourceManager.GetString("IDS_PROJECT_MERGE_STYLE_ERROR", resourceCulture);

        internal static string IDS_PROJECT_MERGE_STYLE_TYPES_ERROR =>
            ResourceManager.GetString("IDS_PROJECT_MERGE_STYLE_TYPES_ERROR", resourceCulture);
    }
}
