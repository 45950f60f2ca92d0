using System;
using System.IO;
using Main;
using Main.DataSource;
using UniRx;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class StageScratch
    {
        readonly ITestOutputHelper _o;
        public StageScratch(ITestOutputHelper o) { _o = o; }

        class Tap : StringWriter { public Action<string> On; public override void WriteLine(string s) { base.WriteLine(s); On?.Invoke(s); } }

        [Fact]
        public void Scratch()
        {
            using (var w = new TestWorld())
            {
                var tap = new Tap();
                tap.On = s => { if (s.StartsWith("[sound] Hello") || s.StartsWith("[log] Play :")) tap.Write(Environment.StackTrace + "\n"); };
                new AgreeTermsUseCase().Execute(App.instance.user).Subscribe();
                new ApplyAgentUseCase().Execute(AgentMasterRepository.instance.FindById("a01")).Subscribe();
                new ApplyTutorialtalkTips().Execute();
                w.Load("StageScene");
                Engine.Out = tap;
                Engine.RunFor(6f);
                _o.WriteLine(tap.ToString());
            }
        }
    }
}
