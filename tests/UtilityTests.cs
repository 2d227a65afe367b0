using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class UtilityTests
{
	public UtilityTests()
	{
		TestEnvironment.UseRepoData();
	}

	private static string LogWith(string _configXml)
	{
		if (_configXml != null)
		{
			string dir = Path.Combine(TestEnvironment.Scratch, "game", "Data", "Config");
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "log.xml"), _configXml);
			Application.dataPath = Path.Combine(TestEnvironment.Scratch, "game", "Data");
		}
		SdtdLog.Init();
		SdtdLog.Out(SdtdLog.Channel.General, "general out");
		SdtdLog.Debug(SdtdLog.Channel.General, "general debug");
		SdtdLog.Trace(SdtdLog.Channel.General, "general trace");
		SdtdLog.Out(SdtdLog.Channel.Net, "net out");
		SdtdLog.Debug(SdtdLog.Channel.Net, "net debug");
		SdtdLog.Out(SdtdLog.Channel.UI, "ui out");
		SdtdLog.Cleanup();
		return File.ReadAllText(Path.Combine(Utils.GetApplicationScratchPath(), "sdtd.log"));
	}

	[Fact]
	public void ChannelLevelsFromLogXmlDecideWhatIsWritten()
	{
		string log = LogWith(null);
		Assert.Contains("general out", log);
		Assert.Contains("general debug", log);
		Assert.DoesNotContain("general trace", log);
		Assert.Contains("net out", log);
		Assert.DoesNotContain("net debug", log);
		Assert.DoesNotContain("ui out", log);
	}

	[Fact]
	public void UnknownChannelIsSkippedAndUnknownLevelIsOff()
	{
		string log = LogWith("<logging><log name=\"NoSuchChannel\" level=\"Trace\"/><log name=\"Net\" level=\"Loud\"/><log name=\"UI\" level=\"Out\"/></logging>");
		Assert.DoesNotContain("general out", log);
		Assert.DoesNotContain("net out", log);
		Assert.Contains("ui out", log);
	}

	[Fact]
	public void MissingLogXmlLeavesEveryChannelOff()
	{
		Application.dataPath = Path.Combine(TestEnvironment.Scratch, "nowhere", "Data");
		string log = LogWith(null);
		Assert.DoesNotContain("general out", log);
	}

	[Fact]
	public void ProfileTimesItsUsingBlockAndResetFoldsIntoTotals()
	{
		using (ProfilerUsingFactory.Profile("test.block"))
		{
			Thread.Sleep(20);
		}
		ProfilerTFP.ProfilerEntry entry = ProfilerTFP.GetProfilesReset().Find(e => e.Name == "test.block");
		Assert.Equal(1, entry.InvocationCount);
		Assert.True(entry.MicroSec_Total >= 15000, "timed " + entry.MicroSec_Total);

		ProfilerTFP.StartTimer("test.running");
		ProfilerTFP.Reset();
		Assert.Equal(1, ProfilerTFP.GetProfilesTotal().Find(e => e.Name == "test.block").InvocationCount);
		Assert.DoesNotContain(ProfilerTFP.GetProfilesReset(), e => e.Name == "test.block");
		ProfilerTFP.StopTimer("test.running");
		Assert.Equal(1, ProfilerTFP.GetProfilesReset().Find(e => e.Name == "test.running").InvocationCount);
		ProfilerTFP.StopTimer("test.running");
		Assert.Equal(1, ProfilerTFP.GetProfilesReset().Find(e => e.Name == "test.running").InvocationCount);
		Assert.Equal(-1L, ProfilerTFP.GetElapsed("test.never"));
	}

	[Fact]
	public void GetTypesMakesOneInstanceOfEachConstructibleClass()
	{
		Assert.Contains(TypeLoader.GetTypes<ITimer>(), t => t is MicroStopwatch);
		Assert.DoesNotContain(TypeLoader.GetTypes<ITimer>(), t => t is ProfilerUsingFactory.ProfilerUsing);
		Assert.IsType<PooledExpandableMemoryStream>(Assert.Single(TypeLoader.GetTypes<IMemoryPoolableObject>()));
	}

	[Fact]
	public void PooledStreamGoesBackToThePoolEmptyOnDispose()
	{
		PooledExpandableMemoryStream stream = MemoryPools.poolMemoryStream.AllocSync(true);
		stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
		stream.Close();
		Assert.Equal(3, stream.Length);
		((System.IDisposable)stream).Dispose();
		PooledExpandableMemoryStream again = MemoryPools.poolMemoryStream.AllocSync(false);
		Assert.Same(stream, again);
		Assert.Equal(0, again.Length);
	}
}
