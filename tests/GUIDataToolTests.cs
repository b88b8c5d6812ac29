using System;
using System.IO;
using BigGustave;
using UnityEngine;
using Xunit;

public class GUIDataToolTests
{
	// The default window (0, -4, 8, 8) on 512 x 256 pixels: time t at x = t * 511 / 8, value v at
	// y = (v + 4) * 255 / 8.
	static GUIDataTool tool() { return new GameObject("Graph").AddComponent<GUIDataTool>(); }

	static bool drawn(GUIDataTool tool, Color color)
	{
		for(int y = 0; y < tool.m_Texture.height; y++)
			for(int x = 0; x < tool.m_Texture.width; x++) if(tool.m_Texture.GetPixel(x, y).Equals(color)) return true;
		return false;
	}

	[Fact]
	public void RedrawDrawsVisibleChannelsAndThePaneShowsCaptionAndLegend()
	{
		GUIDataTool graph = tool();
		graph.caption = "PRG 9  test";
		graph.SetGraphInfo(1, "rising", Color.red);
		graph.SetGraphInfo(2, "flat", Color.green);
		graph.SetGraphInfo(3, "hidden", Color.blue);
		graph.SetGraphVisible(3, false);
		for(int t = 0; t <= 8; t++)
		{
			graph.AddValue(1, t, t - 4);
			graph.AddValue(2, t, 2);
			graph.AddValue(3, t, -2);
		}
		graph.Redraw();
		Assert.Equal(Color.red, graph.m_Texture.GetPixel(0, 0));
		Assert.Equal(Color.red, graph.m_Texture.GetPixel(128, 64));
		Assert.Equal(Color.green, graph.m_Texture.GetPixel(128, 191));
		Assert.Equal(Color.green, graph.m_Texture.GetPixel(511, 191));
		Assert.False(drawn(graph, Color.blue));

		Time.frameCount++;
		graph.OnGUI();
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		String file = Path.Combine(Path.GetTempPath(), "pane.png");
		Console.SetOut(output);
		try { ScreenCapture.CaptureScreenshot(file); }
		finally { Console.SetOut(console); }
		Assert.Contains("label 454,10: PRG 9  test", output.ToString());
		Assert.Contains(": rising: 4.000", output.ToString());
		Assert.Contains(": flat: 2.000", output.ToString());
		Assert.DoesNotContain("hidden", output.ToString());
		// red at alpha 0.7 over black, where the pane is laid at (450, 8) with its rows upwards
		Png png = Png.Open(file);
		Pixel pixel = png.GetPixel(450 + 128, 8 + 255 - 64);
		Assert.InRange(pixel.R, 178, 179);
		Assert.Equal(0, pixel.G + pixel.B);
		Assert.Equal(0, png.GetPixel(100, 600).R);
	}

	[Fact]
	public void MirrorWindowClearingAndSampleLimit()
	{
		GUIDataTool graph = tool();
		// a doubleSigned channel is drawn at minus its values too
		graph.SetGraphInfo(1, "mirrored", Color.red, true);
		graph.AddValue(1, 2, 2);
		graph.AddValue(1, 3, 2);
		// samples outside displayRect are left out, and not joined to those inside
		graph.SetGraphInfo(2, "outside", Color.green);
		graph.AddValue(2, 1, 0);
		graph.AddValue(2, 2, 6);
		graph.AddValue(2, 6, -1);
		graph.AddValue(2, 9, -1);
		graph.Redraw();
		Assert.Equal(Color.red, graph.m_Texture.GetPixel(160, 191));
		Assert.Equal(Color.red, graph.m_Texture.GetPixel(160, 64));
		Assert.Equal(Color.green, graph.m_Texture.GetPixel(64, 128));
		Assert.NotEqual(Color.green, graph.m_Texture.GetPixel(96, 223));
		Assert.NotEqual(Color.green, graph.m_Texture.GetPixel(447, 96));

		graph.DeleteAllGraphs();
		graph.Redraw();
		Assert.False(drawn(graph, Color.red));
		Assert.False(drawn(graph, Color.green));

		// past the limit the oldest sample is dropped
		graph.SetGraphInfo(1, "long", Color.red);
		for(int i = 0; i <= GUIDataTool.s_maxSamples; i++) graph.AddValue(1, i, 0);
		Assert.Equal(GUIDataTool.s_maxSamples, graph.m_Graphs[1].Data.Count);
		Assert.Equal(1, graph.m_Graphs[1].Data.Peek().x);
	}
}
