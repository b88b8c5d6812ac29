using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIDataTool : MonoBehaviour
{
	// visible window: x and width in seconds, y and height in values
	public Rect displayRect = new Rect(0, -4, 8, 8);
	public int GuiPosX = 450;
	public int GuiPosY = 8;
	public int GuiWidth = 512;
	public int GuiHeight = 256;
	public float GuiAlpha = 0.7f;
	public bool showDotGrid = false;
	public bool showDotValues = false;
	public String caption = "";

	// samples kept per channel; past this the oldest is dropped
	internal static int s_maxSamples = 3000;
	internal SortedDictionary<int, GraphData> m_Graphs = new SortedDictionary<int, GraphData>();
	internal Texture2D m_Texture;

	virtual public void SetGraphInfo(int id, String name, Color color, bool doubleSigned = false)
	{
		GraphData graph = new GraphData();
		graph.name = name;
		graph.color = color;
		graph.visible = true;
		graph.doubleSigned = doubleSigned;
		graph.Data = new Queue<Vector2>();
		m_Graphs[id] = graph;
	}

	virtual public void SetGraphVisible(int id, bool visible)
	{
		m_Graphs[id].visible = visible;
	}

	virtual public void AddValue(int id, float time, float value)
	{
		GraphData graph = m_Graphs[id];
		graph.Data.Enqueue(new Vector2(time, value));
		if(graph.Data.Count > s_maxSamples) graph.Data.Dequeue();
		graph.lastValue = value;
	}

	virtual public void DeleteAllGraphs()
	{
		m_Graphs.Clear();
	}

	virtual public void Redraw()
	{
		if(!textureFits()) m_Texture = new Texture2D(GuiWidth, GuiHeight);
		for(int y = 0; y < GuiHeight; y++)
			for(int x = 0; x < GuiWidth; x++) m_Texture.SetPixel(x, y, new Color(0.1f, 0.1f, 0.1f));
		if(showDotGrid)
		{
			// a dot at each whole second and whole value
			for(float t = Mathf.CeilToInt(displayRect.xMin); t <= displayRect.xMax; t++)
				for(float v = Mathf.CeilToInt(displayRect.yMin); v <= displayRect.yMax; v++)
					m_Texture.SetPixel(pixelX(t), pixelY(v), Color.white * 0.6f);
		}
		foreach(GraphData graph in m_Graphs.Values)
		{
			if(!graph.visible) continue;
			drawSamples(graph, 1);
			if(graph.doubleSigned) drawSamples(graph, -1);
		}
		m_Texture.Apply();
	}

	// joins the channel's samples inside displayRect with lines
	void drawSamples(GraphData graph, float sign)
	{
		bool bLast = false;
		int x0 = 0, y0 = 0;
		foreach(Vector2 sample in graph.Data)
		{
			float value = sample.y * sign;
			bool bInside = sample.x >= displayRect.xMin && sample.x <= displayRect.xMax && value >= displayRect.yMin && value <= displayRect.yMax;
			int x1 = pixelX(sample.x), y1 = pixelY(value);
			if(bInside)
			{
				int steps = bLast ? Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0)) : 0;
				for(int i = 0; i <= steps; i++)
					m_Texture.SetPixel(x1 + (x0 - x1) * i / Math.Max(steps, 1), y1 + (y0 - y1) * i / Math.Max(steps, 1), graph.color);
			}
			bLast = bInside; x0 = x1; y0 = y1;
		}
	}

	bool textureFits() { return m_Texture && m_Texture.width == GuiWidth && m_Texture.height == GuiHeight; }
	int pixelX(float time) { return Mathf.RoundToInt((time - displayRect.x) / displayRect.width * (GuiWidth - 1)); }
	int pixelY(float value) { return Mathf.RoundToInt((value - displayRect.y) / displayRect.height * (GuiHeight - 1)); }

	virtual public void OnGUI()
	{
		if(!textureFits()) Redraw();
		GUI.color = new Color(1, 1, 1, GuiAlpha);
		GUI.DrawTexture(new Rect(GuiPosX, GuiPosY, GuiWidth, GuiHeight), m_Texture);
		GUI.color = Color.white;
		GUI.Label(new Rect(GuiPosX + 4, GuiPosY + 2, GuiWidth, 20), caption);
		int line = 1;
		foreach(GraphData graph in m_Graphs.Values)
		{
			if(!graph.visible) continue;
			GUI.color = graph.color;
			GUI.Label(new Rect(GuiPosX + 4, GuiPosY + 2 + 16 * line++, GuiWidth, 20), graph.name + ": " + graph.lastValue.ToString("0.000"));
		}
		GUI.color = Color.white;
		if(showDotValues)
		{
			// the value of each row of dots, at the pane's left edge
			for(float v = Mathf.CeilToInt(displayRect.yMin); v <= displayRect.yMax; v++)
				GUI.Label(new Rect(GuiPosX + 2, GuiPosY + GuiHeight - 1 - pixelY(v) - 8, 40, 20), v.ToString());
		}
	}
}
