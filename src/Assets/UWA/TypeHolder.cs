using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;

namespace Assets.UWA
{
	public class TypeHolder
	{
		private TypeHolder() { }
		public void Hold()
		{
			Resources.Load("");
			Resources.UnloadAsset(new UnityEngine.Object());
			Resources.UnloadUnusedAssets();
			Resources.LoadAll("");

			Texture2D texture2D = null;
			Font font = null;
			
			Check(QualitySettings.skinWeights);
#if UNITY_5_6_OR_NEWER
			Recorder record = Recorder.Get("");
			record.CollectFromAllThreads();
			record.FilterToCurrentThread();
			Profiler.GetAllocatedMemoryForGraphicsDriver();
			Cursor.lockState = CursorLockMode.None;
			Check(Cursor.lockState);
			Check(SystemInfo.processorFrequency);
			ImageConversion.LoadImage(texture2D, null);
#if UNITY_2018_2_OR_NEWER
			Sampler.GetNames(new List<string>());
			Sampler sampler = Sampler.Get("");
			Check(sampler.isValid);
			Check(sampler.name);
			Recorder recorder = Recorder.Get("");
			recorder.enabled = true;
			Check(recorder.isValid);
			Check(recorder.enabled);
			Check(recorder.sampleBlockCount);
			Check(recorder.elapsedNanoseconds);
#endif
#if UNITY_2018_3_OR_NEWER
			Profiler.GetRuntimeMemorySize(null);
			Profiler.GetTotalAllocatedMemory();
			Profiler.GetTotalReservedMemory();
			Profiler.GetTotalUnusedReservedMemory();
			Profiler.GetMonoUsedSize();
			Profiler.GetMonoHeapSize();
			Profiler.enableBinaryLog = true;
			Profiler.enabled = true;
			Profiler.logFile = "";
			Check(Profiler.usedHeapSize);
			Check(Profiler.enableBinaryLog);
			Check(Profiler.enabled);
			Check(Profiler.logFile);
#endif
#if UNITY_2019_3_OR_NEWER
			Check(Profiler.supported);
#endif
			Check(font.fontSize);
			Check(texture2D.mipmapCount);
#endif

		}

		private void Check(object o)
		{

		}
		public static readonly TypeHolder Instance = new TypeHolder();
	}
}
