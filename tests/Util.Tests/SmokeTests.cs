using System;
using System.Collections.Generic;
using System.ServiceModel;
using Xunit;
public class SmokeTests {
  [ServiceContract] public interface IFoo { [OperationContract] int Bar(); }
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)] public class Foo : IFoo { public int Bar() { return 1; } }
  [Fact] public void Host() {
    foreach (var a in new[]{"net.pipe://pipe/x.y/z","net.pipe://localhost/x.y/z"}) {
    try { var h = new ServiceHost(new Foo(), new Uri(a)); h.AddServiceEndpoint(typeof(IFoo), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), "llrev"); h.Open(); Console.WriteLine("OPEN " + a); h.Close(); }
    catch (Exception e) { Console.WriteLine("FAIL " + a + " " + e.GetType() + e.Message); }
    }
    Console.WriteLine("SYS[" + Environment.SystemDirectory + "]");
  } }
