using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Validation;
using Xunit;

namespace Validation.Tests
{
    // The drawing manager and rules are handed in by the validation's callers (034 P&ID validation, not built yet).
    internal sealed class TwoDrawings : IAcPpValidationDrawingManager
    {
        public readonly List<int> Released = new List<int>();
        private readonly Database[] m_drawings = { new Database(), new Database() };

        public Converter<int, Database> LoadDatabaseAction => i => m_drawings[i];
        public Converter<int, Database> AcquireDrawingAction => i => m_drawings[i];
        public int Count => m_drawings.Length;
        public List<PnPProjectDrawing> ProjectDrawings { get; } = new List<PnPProjectDrawing>
        {
            new PnPProjectDrawing { Name = "A.dwg" }, new PnPProjectDrawing { Name = "B.dwg" }
        };
        public Action<int> ReleaseDrawingAction => i => Released.Add(i);
    }

    internal sealed class CountingRule : AcPpValidationRule, IAcPpDrawingValidationRule
    {
        public readonly List<Database> Evaluated = new List<Database>();
        public void Evaluate(Database dwg) => Evaluated.Add(dwg);
        public bool RequeriesOpenDrawing => false;
        public bool RequeriesLoadDatabase => true;
    }

    public class ValidationTests
    {
        [Fact]
        public void ValidateDrawingsRunsOnlyEnabledRulesOnEachProjectDrawing()
        {
            AcPpValidationManager manager = new AcPpValidationManager();
            CountingRule enabled = new CountingRule { Guid = "enabled" };
            CountingRule disabled = new CountingRule { Guid = "disabled" };
            manager.Rules.Add(enabled);
            manager.Rules.Add(disabled);
            manager.Settings.EnabledRuleGuids.Add("enabled");
            List<string> begun = new List<string>();
            manager.OnBeginDrawing += (s, e) => begun.Add(e.ProjectDrawing.Name);
            TwoDrawings drawings = new TwoDrawings();

            manager.ValidateDrawings(drawings);

            Assert.Equal(2, enabled.Evaluated.Count);
            Assert.NotNull(enabled.Evaluated[0]);
            Assert.Empty(disabled.Evaluated);
            Assert.Equal(new[] { "A.dwg", "B.dwg" }, begun);
            Assert.Equal(new[] { 0, 1 }, drawings.Released);
        }
    }
}
