/*
 * Builds a vertically scrolling table of rows from TableEntry data, with a sticky title bar that
 * names the category currently at the top. InitializeTableView and RefreshContent run a fixed
 * sequence: measure the entries and scale row heights from virtual to real screen units, size the
 * scroll view and row holder, create one button per entry, then group the rows into chunks. When
 * the row holder moves, Update refreshes the title bar and keeps active only the chunk under the
 * viewport and at most one neighbour. A leading category entry appears only in the title bar and
 * never gets a row in the holder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Table
{
	/// <summary>
	/// Groups consecutive rows under one empty GameObject so a whole block can be shown or hidden
	/// with a single SetActive call. MinVisibleY and MaxVisibleY are scroll amounts, measured down
	/// from the top of the rows, between which part of the chunk lies in view.
	/// </summary>
	[Serializable]
	public class RowChunk
	{
		public GameObject ChunkObj;
		public Transform ChunkTransform;
		public float MinVisibleY;
		public float MaxVisibleY;
		public List<GameObject> Rows = new List<GameObject>();

		public RowChunk (Transform rowHolderRectTransform)
		{
			ChunkObj = new GameObject();
			ChunkObj.name = "RowChunk";
			ChunkObj.transform.parent = rowHolderRectTransform;
			ChunkTransform = ChunkObj.transform;
		}

		public GameObject GetRow (int index)
		{
			return Rows[index];
		}

		public void AddRow (GameObject row)
		{
			Rows.Add(row);
			// Rows are reparented under the chunk so that disabling ChunkObj hides them too.
			row.transform.SetParent(ChunkTransform);
		}

		public void SetActiveRows (bool enable)
		{
			ChunkObj.SetActive(enable);
		}
	}

	[Serializable]
	public class TableView : MonoBehaviour
	{
		/// <summary>
		/// Reference resolution the row parameters are authored in; the real screen size is divided
		/// by it per axis to get m_VirtualToRealScreenSize.
		/// </summary>
		[SerializeField] private Vector2 VirtualScreenSize;
		[SerializeField] private RowParameters CategoryRowParams;
		[SerializeField] private RowParameters ItemRowParams;
		[SerializeField] private GameObject ButtonPrefab;
		[SerializeField] private GameObject ButtonArrowPrefab;
		public TableEntry[] Entries { get { return m_Entries.ToArray(); } }
		/// <summary>
		/// A leading category gets no row in the holder and is drawn by the title bar instead,
		/// which is why several loops start at 1 and the scroll view is shortened when this is
		/// true.
		/// </summary>
		private bool FirstEntryIsCategory { get { return m_Entries != null && m_Entries.Count > 0 && m_Entries[0].IsCategory; } }
		/// <summary>
		/// True when any entry is a category, since m_FirstCategoryIndex stays -1 only if none is.
		/// </summary>
		private bool HasCategoryRow { get { return !(m_FirstCategoryIndex == -1); } }

		private RectTransform m_RectTransform;
		private List<TableEntry> m_Entries = new List<TableEntry>();
		private List<GameObject> m_ButtonObjs = new List<GameObject>();
		private List<TableCategory> m_CategoryRows = new List<TableCategory>();
		private float m_HeightOfTableView;
		private float m_WidthOfTableView;
		/// <summary>
		/// Total holder height in real pixels, never less than the visible row area; see
		/// GetTotalHeightOfRows.
		/// </summary>
		private float m_HeightOfAllRows;
		/// <summary>
		/// Holder localPosition.y at which the first row sits at the top of the view;
		/// amountScrolled values elsewhere are measured from it.
		/// </summary>
		private float m_RowHolderStartingPosY;
		private float m_ItemRowHeight;
		private float m_CategoryRowHeight;
		private Vector2 m_VirtualToRealScreenSize;
		private int m_FirstCategoryIndex = -1;
		
		private GameObject m_TitleBarObj;
		private RectTransform m_RowHolderRectTrans;
		private Text m_TitleBarText;
		private RawImage m_TitleBarRawImage;
		private ScrollRect m_ScrollView;
		private bool m_Initialized = false;

		private List<RowChunk> m_RowChunks = new List<RowChunk>();
		/// <summary>
		/// Rows per chunk, chosen in SplitRowsIntoChunks so that a full chunk is taller than the
		/// table.
		/// </summary>
		private int m_RowChunkSize;
		private int m_CurrentRowChunkIndex = 0;
		/// <summary>
		/// Index of a second chunk kept active next to the current one, or -1 when there is none.
		/// </summary>
		private int m_SecondaryActiveRowChunkIndex;
		/// <summary>
		/// Last holder position seen; Update does work only when this differs.
		/// </summary>
		private float m_RowHolderPosYLastFrame = 0f;
		
		/// <summary>
		/// Entries passed here are appended to any already held. References must be stored before
		/// sizes are read from them, and sizes must be known before rows are positioned.
		/// m_Initialized is set last, so Update does nothing until the rows and chunks exist.
		/// </summary>
		public void InitializeTableView (TableEntry[] entries = null)
		{
			if(entries != null)
				m_Entries.AddRange(entries);

			StoreTableViewReferences();
			RefreshTableViewSize();
			CreateTableViewChildObjects();

			if(m_Entries.Count > 0)
				ScrollToRow(0);

			m_Initialized = true;
		}

		private void StoreTableViewReferences ()
		{
			m_RectTransform = GetComponent<RectTransform>();
			// Expects a child named ScrollView with a ScrollRect whose first child is the row
			// holder that moves while scrolling.
			m_ScrollView = transform.FindChild("ScrollView").GetComponent<ScrollRect>();
			m_RowHolderRectTrans = m_ScrollView.transform.GetChild(0).GetComponent<RectTransform>();
		}

		/// <summary>
		/// Order matters: the first category index feeds HasCategoryRow, and the row heights feed
		/// both the scroll view offset and the holder height.
		/// </summary>
		private void RefreshTableViewSize ()
		{
			RefreshFirstCategoryIndex();

			RefreshTableViewHeight();

			RefreshScrollViewSize();

			RefreshRowHolderSize();
		}

		private void RefreshFirstCategoryIndex ()
		{
			m_FirstCategoryIndex = -1;
			for(int i = 0; i < m_Entries.Count; i++)
			{
				if(m_Entries[i].IsCategory)
				{
					m_FirstCategoryIndex = i;
					break;
				}
			}
		}

		private void RefreshTableViewHeight ()
		{
			m_WidthOfTableView = m_RectTransform.rect.width;
			m_HeightOfTableView = m_RectTransform.rect.height;

			// Example: a VirtualScreenSize of 800 by 600 on a 1600 by 1200 screen gives a ratio of
			// 2 on each axis, so an authored row Height of 40 becomes 80 pixels.
			m_VirtualToRealScreenSize.x = Screen.width / VirtualScreenSize.x;
			m_VirtualToRealScreenSize.y = Screen.height / VirtualScreenSize.y;

			m_CategoryRowHeight = CategoryRowParams.Height * m_VirtualToRealScreenSize.y;
			m_ItemRowHeight = ItemRowParams.Height * m_VirtualToRealScreenSize.y;
		}

		private void RefreshScrollViewSize ()
		{
			RectTransform rectTrans = m_ScrollView.GetComponent<RectTransform>();

			Vector2 sizeDelta = rectTrans.sizeDelta;
			// With a leading category, the scroll view's sizeDelta height is set to minus one
			// category row and it is moved down by half that. With stretched anchors it then fills
			// the area below the title bar rather than lying under it.
			sizeDelta.y = FirstEntryIsCategory ? -m_CategoryRowHeight : 0f;
			rectTrans.sizeDelta = sizeDelta;

			Vector2 localPos = rectTrans.localPosition;
			localPos.y = FirstEntryIsCategory ? -m_CategoryRowHeight / 2f : 0f;
			rectTrans.localPosition = localPos;
		}

		private void RefreshRowHolderSize ()
		{
			m_HeightOfAllRows = GetTotalHeightOfRows();
			m_RowHolderRectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_HeightOfAllRows);

			// Offsets the holder so its top edge meets the top of the visible row area. Example
			// with no leading category: a 400-pixel table and 1000 pixels of rows give -(1000 -
			// 400) / 2 = -300, which puts the holder's top at -300 + 500 = 200, the table's top
			// edge.
			m_RowHolderStartingPosY = (-(m_HeightOfAllRows - m_HeightOfTableView) / 2f) - (FirstEntryIsCategory ? m_CategoryRowHeight / 2f : 0f);
		}

		private float GetTotalHeightOfRows ()
		{
			float height = 0f;

			// Skips a leading category, because it has no row in the holder.
			for(int i = FirstEntryIsCategory ? 1 : 0; i < m_Entries.Count; i++)
			{
				if(m_Entries[i].IsCategory)
					height += m_CategoryRowHeight;
				else
					height += m_ItemRowHeight;
			}

			// Pads short tables to fill the visible area: three 50-pixel items in a 400-pixel
			// table report 400, not 150, so the starting position never drops the first row below
			// the top.
			return Mathf.Max(height, m_HeightOfTableView - (FirstEntryIsCategory ? m_CategoryRowHeight : 0f));
		}

		/// <summary>
		/// Row objects are children of the chunk objects, so destroying the chunks removes them as
		/// well; the indices are reset so chunk tracking restarts at the top.
		/// </summary>
		private void DestroyAllRowObjects ()
		{
			if(m_TitleBarObj != null)
			{
				Destroy(m_TitleBarObj);
				m_TitleBarObj = null;
			}

			foreach(RowChunk chunk in m_RowChunks)
			{
				Destroy(chunk.ChunkObj);
			}
			m_RowChunks.Clear();
			m_CategoryRows.Clear();

			m_CurrentRowChunkIndex = 0;
			m_SecondaryActiveRowChunkIndex = 0;
		}

		private void CreateTableViewChildObjects ()
		{
			CreateTitleObject();
			CreateRowObjects();

			SplitRowsIntoChunks();
		}

		private void CreateTitleObject ()
		{
			TableRowOptions titleOptions = CreateTitleBarOptions();
			m_TitleBarObj = CreateTableRow(titleOptions, true);
			ButtonCachedReferences cachedRefs = m_TitleBarObj.GetComponent<ButtonCachedReferences>();
			// Pins the title bar to the table's top edge at one category row high.
			cachedRefs.ButtonRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0f, m_CategoryRowHeight);

			m_TitleBarText = cachedRefs.ButtonText;
			// CreateTableRow always adds an Icon child for the title bar, so this lookup finds one
			// even when the entry has no icon.
			m_TitleBarRawImage = m_TitleBarObj.transform.FindChild("Icon").GetComponent<RawImage>();

			// A leading category is registered first, so it sits at index 0 of m_CategoryRows,
			// which RefreshTitleBar shows by default. Without one, the bar starts hidden until a
			// category scrolls past.
			if(FirstEntryIsCategory)
				RegisterRowAsCategory(titleOptions);
			else
				m_TitleBarObj.SetActive(false);
		}

		private void RegisterRowAsCategory (TableRowOptions rowOptions)
		{
			TableCategory newCat = new TableCategory();
			newCat.rowOptions = rowOptions;
			// Distance from the top of the row holder down to the row's centre, using the holder
			// height computed before rows are created.
			newCat.PosYInTable = m_HeightOfAllRows / 2f - rowOptions.LocalPosition.y;
			m_CategoryRows.Add(newCat);
		}

		private void CreateRowObjects ()
		{
			// Rows stack downward from the holder's top edge, each centred half its own height
			// below the running position: with a 1000-pixel holder and 50-pixel items, the first
			// centre is at 475 and the next at 425.
			float posY = m_HeightOfAllRows / 2f;
			// Indexes in this list line up with m_Entries, shifted by one when the first entry is
			// a leading category.
			m_ButtonObjs.Clear();

			for(int i = FirstEntryIsCategory ? 1 : 0; i < m_Entries.Count; i++)
			{
				TableEntry row = m_Entries[i];
				if(row.IsCategory)
					m_ButtonObjs.Add(CreateCategoryRow(new Vector2(0f, (posY - m_CategoryRowHeight / 2f)), row));
				else
					m_ButtonObjs.Add(CreateItemRow(new Vector2(0f, (posY - m_ItemRowHeight / 2f)), row));

				posY -= row.IsCategory ? m_CategoryRowHeight : m_ItemRowHeight;
			}
		}

		private GameObject CreateCategoryRow (Vector2 localPosition, TableEntry tableEntry)
		{
			TableRowOptions catOptions = CreateCategoryRowOptions(localPosition, tableEntry);
			RegisterRowAsCategory(catOptions);
			return CreateTableRow(catOptions);
		}

		private GameObject CreateItemRow (Vector2 localPosition, TableEntry tableEntry)
		{
			TableRowOptions buttonOptions = CreateDefaultRowOptions(localPosition, tableEntry);
			return CreateTableRow(buttonOptions);
		}

		private TableRowOptions CreateTitleBarOptions ()
		{
			TableEntry tableEntry;
			if(FirstEntryIsCategory)
				tableEntry = m_Entries[0];
			else
				tableEntry = new TableEntry(string.Empty, true);

			// Centres the title bar half a category row below the table's top. Parent is then
			// switched from the row holder to the table itself, so the bar does not scroll.
			TableRowOptions options = CreateCategoryRowOptions(new Vector2(0f, m_HeightOfTableView / 2f - m_CategoryRowHeight / 2f), tableEntry);
			options.Parent = transform;

			return options;
		}

		private TableRowOptions CreateCategoryRowOptions (Vector2 localPosition, TableEntry tableEntry)
		{
			return CreateDefaultRowOptions(localPosition, tableEntry, CategoryRowParams);
		}

		/// <summary>
		/// Without explicit parameters the item row style is used. Width comes from the table,
		/// height from the row parameters, and the parent is the scrolling holder.
		/// </summary>
		private TableRowOptions CreateDefaultRowOptions (Vector2 localPosition, TableEntry tableEntry, RowParameters rowParams = null)
		{
			if(rowParams == null)
				rowParams = ItemRowParams;

			TableRowOptions options = new TableRowOptions(rowParams, m_VirtualToRealScreenSize);
			options.LocalPosition = localPosition;
			options.Text = tableEntry.Name;
			options.Icon = tableEntry.Icon;
			options.ArrowIconEnabled = tableEntry.ArrowIconEnabled;
			options.ButtonCallback = tableEntry.ButtonCallback;
			options.Parent = m_RowHolderRectTrans;
			options.Size.x = m_WidthOfTableView;

			return options;
		}

		private GameObject CreateTableRow (TableRowOptions options, bool isTitleBar = false)
		{
			GameObject newObj = Instantiate(ButtonPrefab);
			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position.
			newObj.transform.SetParent(options.Parent, false);
			newObj.transform.localPosition = options.LocalPosition;
			ButtonCachedReferences cachedReferences = newObj.GetComponent<ButtonCachedReferences>();
			
			//Set Text
			cachedReferences.ButtonText.text = options.Text;
			cachedReferences.ButtonText.color = options.TextColor;
			cachedReferences.ButtonText.fontSize = options.TextSize;
			cachedReferences.ButtonText.alignment = options.TextAlignment;

			//Set Button Img
			cachedReferences.ButtonImage.sprite = options.Sprite;
			cachedReferences.ButtonImage.color = options.SpriteColor;
			
			//Set Size
			cachedReferences.ButtonRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, options.Size.x);
			cachedReferences.ButtonRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, options.Size.y);

			//Button Logic
			if(options.ButtonCallback != null)
			{
				// The lambda captures this call's copy of the options, so each button invokes its
				// own entry's callback. Buttons without a callback keep the prefab's interactable
				// setting.
				cachedReferences.Button.onClick.AddListener(() =>
				{
					options.ButtonCallback();
				});
				cachedReferences.Button.interactable = true;
			}

			//Arrow Indicator
			if(options.ArrowIconEnabled)
			{
				GameObject arrowObj = Instantiate(ButtonArrowPrefab);
				arrowObj.transform.SetParent(newObj.transform, false);
				// Places the arrow 20 virtual units in from the row's right edge, scaled by the
				// horizontal ratio, and scales its size by the vertical ratio.
				arrowObj.transform.localPosition = new Vector2(options.Size.x / 2f - 20f * m_VirtualToRealScreenSize.x, 0f);
				arrowObj.transform.localScale *= m_VirtualToRealScreenSize.y;
			}

			//Icon Image
			if(isTitleBar || options.Icon != null)
			{
				GameObject iconObj = new GameObject();
				iconObj.name = "Icon";
				RawImage rawImage = iconObj.AddComponent<RawImage>();
				rawImage.texture = options.Icon;

				iconObj.transform.SetParent(newObj.transform, false);
				iconObj.transform.localPosition = options.IconLocalPosition;
				iconObj.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, options.IconPixelSize.x);
				iconObj.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, options.IconPixelSize.y);
			}

			return newObj;
		}
		
		/// <summary>
		/// Sums the heights of all entries above rowNumber to get how far the holder must move up,
		/// then clamps that to the farthest scroll position. Example with no categories: 50-pixel
		/// items and rowNumber 5 give 250, so the holder is set from -300 to -50. rowNumber must be
		/// a valid entry index.
		/// </summary>
		public void ScrollToRow (int rowNumber)
		{
			float posY = 0;

			//Set height of rows above
			for(int i = 0; i < rowNumber; i++)
			{
				posY += m_Entries[i].IsCategory ? m_CategoryRowHeight : m_ItemRowHeight;
			}
			// -2 * m_RowHolderStartingPosY equals the holder height minus the visible row area,
			// the farthest the holder can scroll.
			posY = Mathf.Min(posY, -m_RowHolderStartingPosY * 2f);

			// A leading category is counted in the sum but lives in the title bar, so its height
			// is taken back. For an item below the first category, one category height is removed
			// so the title bar does not cover the row.
			if(FirstEntryIsCategory)
				posY -= m_CategoryRowHeight;
			else if(HasCategoryRow && !m_Entries[rowNumber].IsCategory && rowNumber > m_FirstCategoryIndex)
				posY -= m_CategoryRowHeight;

			if(m_Entries[rowNumber].IsCategory && rowNumber != m_FirstCategoryIndex)
				posY++;

			Vector2 localPos = m_RowHolderRectTrans.localPosition;
			localPos.y = m_RowHolderStartingPosY + posY;
			m_RowHolderRectTrans.localPosition = localPos;

			// Stops fling inertia so the ScrollRect does not carry the holder away from the chosen
			// row.
			m_ScrollView.velocity = Vector2.zero;
		}

		/// <summary>
		/// Replaces all current entries with the given array and rebuilds every row.
		/// </summary>
		public void SetEntries (TableEntry[] entries, int index = -1)
		{
			m_Entries.Clear();
			if(index < 0 || index > m_Entries.Count)
				index = m_Entries.Count;

			m_Entries.InsertRange(index, entries);
			RefreshContent();
		}

		/// <summary>
		/// A negative or too-large index appends: with five entries, -1 and 7 both insert at 5.
		/// Every row is rebuilt afterwards.
		/// </summary>
		public void AddEntries (TableEntry[] entries, int index = -1)
		{
			if(index < 0 || index > m_Entries.Count)
				index = m_Entries.Count;

			m_Entries.InsertRange(index, entries);
			RefreshContent();
		}

		/// <summary>
		/// Rebuilds everything from m_Entries and returns to the top; row objects are destroyed and
		/// recreated, not reused.
		/// </summary>
		public void RefreshContent ()
		{
			DestroyAllRowObjects();

			RefreshTableViewSize();
			CreateTableViewChildObjects();

			if(m_Entries.Count > 0)
				ScrollToRow(0);
		}

		public void Clear ()
		{
			m_Entries.Clear();
			RefreshContent();
		}

		private void SplitRowsIntoChunks ()
		{
			// Rows per chunk is the number of the shortest rows that fit in the table, plus one,
			// so a full chunk is always taller than the table and at most two neighbouring chunks
			// can be in view at once. Example: a 400-pixel table with 50-pixel items and 60-pixel
			// categories gives 400 / 50 + 1 = 9.
			m_RowChunkSize = (int)(m_HeightOfTableView / Mathf.Min(m_ItemRowHeight, m_CategoryRowHeight)) + 1;
			ClearRowChunks();

			int entryOffset = FirstEntryIsCategory ? 1 : 0;
			float posY = 0f;
			for(int i = 0; i < m_ButtonObjs.Count; i++)
			{
				int newChunkIndex = i / m_RowChunkSize;
				int newChunkRowNum = i % m_RowChunkSize;

				if(newChunkRowNum == 0)
				{
					m_RowChunks.Add(new RowChunk(m_RowHolderRectTrans));
					// A chunk counts as visible once the scroll amount passes its top minus the
					// table height, that is, once its top has risen into the bottom of the view.
					m_RowChunks[newChunkIndex].MinVisibleY = posY - m_HeightOfTableView;
					// Only the first two chunks start active, matching the top scroll position.
					if(newChunkIndex != 0 && newChunkIndex != 1)
						m_RowChunks[newChunkIndex].SetActiveRows(false);
				}

				// The offset keeps m_Entries aligned with m_ButtonObjs, which has no row for a
				// leading category.
				posY += m_Entries[i + entryOffset].IsCategory ? m_CategoryRowHeight : m_ItemRowHeight;
				// The chunk's bottom is recorded when it is full or when the last row is added.
				if(newChunkRowNum == m_RowChunkSize - 1 || i == m_ButtonObjs.Count - 1)
					m_RowChunks[newChunkIndex].MaxVisibleY = posY;

				m_RowChunks[newChunkIndex].AddRow(m_ButtonObjs[i]);
			}
		}

		/// <summary>
		/// Rows are moved back under the holder before their chunks are destroyed, since Destroy
		/// also removes children.
		/// </summary>
		private void ClearRowChunks ()
		{
			foreach(GameObject row in m_ButtonObjs)
			{
				row.transform.SetParent(m_RowHolderRectTrans);
			}

			foreach(RowChunk chunk in m_RowChunks)
			{
				Destroy(chunk.ChunkObj);
			}
			m_RowChunks.Clear();
		}

		private void Update ()
		{
			if(!m_Initialized)
				return;

			// Runs only when the holder has moved, comparing positions exactly.
			if(m_RowHolderPosYLastFrame != m_RowHolderRectTrans.localPosition.y)
			{
				m_RowHolderPosYLastFrame = m_RowHolderRectTrans.localPosition.y;
				RefreshTitleBar();

				// A single chunk stays active throughout, so there is nothing to switch.
				if(m_RowChunks.Count > 1)
					RefreshRowChunks();
			}
		}

		/// <summary>
		/// Keeps active the chunk under the view plus at most one neighbour that is still visible,
		/// and disables any other that was on.
		/// </summary>
		private void RefreshRowChunks ()
		{
			float amountScrolled = m_RowHolderRectTrans.localPosition.y - m_RowHolderStartingPosY;
			int oldCurrentIndex = m_CurrentRowChunkIndex;
			RefreshCurrentRowChunk(amountScrolled);
			RowChunk currentChunk = m_RowChunks[m_CurrentRowChunkIndex];

			// When the current chunk changes, the old one is switched off. If the new current
			// chunk was the secondary, it is already active, so the secondary slot is emptied
			// instead. The old chunk can be re-enabled below as the new secondary if it is still
			// visible.
			if(oldCurrentIndex != m_CurrentRowChunkIndex)
			{
				m_RowChunks[oldCurrentIndex].SetActiveRows(false);
				if(m_SecondaryActiveRowChunkIndex != m_CurrentRowChunkIndex)
					currentChunk.SetActiveRows(true);
				else
					m_SecondaryActiveRowChunkIndex = -1;
			}

			// An existing secondary is kept while visible; otherwise the chunk above is tried,
			// then the one below, and the old secondary is switched off if neither is visible.
			if(m_SecondaryActiveRowChunkIndex != -1 && RowChunkIsVisible(m_SecondaryActiveRowChunkIndex))
			{
				//do nothing
			}
			else if(m_CurrentRowChunkIndex > 0 && RowChunkIsVisible(m_CurrentRowChunkIndex - 1))
			{
				m_SecondaryActiveRowChunkIndex = m_CurrentRowChunkIndex - 1;
				m_RowChunks[m_SecondaryActiveRowChunkIndex].SetActiveRows(true);
			}
			else if(m_CurrentRowChunkIndex < m_RowChunks.Count - 1 && RowChunkIsVisible(m_CurrentRowChunkIndex + 1))
			{
				m_SecondaryActiveRowChunkIndex = m_CurrentRowChunkIndex + 1;
				m_RowChunks[m_SecondaryActiveRowChunkIndex].SetActiveRows(true);
			}
			else if(m_SecondaryActiveRowChunkIndex != -1)
			{
				m_RowChunks[m_SecondaryActiveRowChunkIndex].SetActiveRows(false);
				m_SecondaryActiveRowChunkIndex = -1;
			}
		}

		/// <summary>
		/// Walks from the last current index one chunk at a time until the scroll amount lies
		/// within that chunk's range or an end is reached, so a large jump such as ScrollToRow
		/// takes several steps.
		/// </summary>
		private void RefreshCurrentRowChunk (float amountScrolled)
		{
			while(true)
			{
				RowChunk currentChunk = m_RowChunks[m_CurrentRowChunkIndex];
				if(amountScrolled >= currentChunk.MaxVisibleY && m_CurrentRowChunkIndex < m_RowChunks.Count - 1)
				{
					m_CurrentRowChunkIndex++;
				}
				else if(amountScrolled < currentChunk.MinVisibleY && m_CurrentRowChunkIndex > 0)
				{
					m_CurrentRowChunkIndex--;
				}
				else
					break;
			}
		}

		private bool RowChunkIsVisible (int index)
		{
			float amountScrolled = m_RowHolderRectTrans.localPosition.y - m_RowHolderStartingPosY;
			RowChunk rowChunk = m_RowChunks[index];

			// The lower bound is exclusive and the upper bound inclusive.
			return amountScrolled <= rowChunk.MaxVisibleY && amountScrolled > rowChunk.MinVisibleY;
		}

		/// <summary>
		/// Defaults to the leading category, or hides the bar if there is none. It then searches
		/// categories from the last one upward and shows the first whose row has scrolled past the
		/// bar's threshold, so the bar names the category owning the rows at the top.
		/// </summary>
		private void RefreshTitleBar ()
		{
			float amountScrolled = m_RowHolderRectTrans.localPosition.y;
			if(FirstEntryIsCategory)
			{
				m_TitleBarObj.SetActive(true);
				m_TitleBarText.text = m_CategoryRows[0].rowOptions.Text;
				if(m_CategoryRows[0].rowOptions.Icon != null)
				{
					m_TitleBarRawImage.gameObject.SetActive(true);
					m_TitleBarRawImage.texture = m_CategoryRows[0].rowOptions.Icon;
				}
				else
					m_TitleBarRawImage.gameObject.SetActive(false);
			}
			else
			{
				m_TitleBarObj.SetActive(false);
			}

			for(int i = m_CategoryRows.Count - 1; i >= 0; i--)
			{
				// Without a leading category, the threshold is the category row's top edge. With
				// one, the scroll amount is reduced by half a category row and compared with the
				// row's centre.
				if(amountScrolled - m_RowHolderStartingPosY - (FirstEntryIsCategory ? m_CategoryRowHeight / 2f : 0f) >
					m_CategoryRows[i].PosYInTable - (FirstEntryIsCategory ? 0f : m_CategoryRowHeight / 2f))
				{
					m_TitleBarText.text = m_CategoryRows[i].rowOptions.Text;
					if(m_CategoryRows[i].rowOptions.Icon != null)
					{
						m_TitleBarRawImage.gameObject.SetActive(true);
						m_TitleBarRawImage.texture = m_CategoryRows[i].rowOptions.Icon;
					}
					else
						m_TitleBarRawImage.gameObject.SetActive(false);

					m_TitleBarObj.SetActive(true);
					break;
				}
			}
		}

		/// <summary>
		/// Halts scroll inertia so the list does not keep moving while disabled.
		/// </summary>
		void OnDisable ()
		{
			if(m_ScrollView != null)
				m_ScrollView.StopMovement();
		}
	}

	/// <summary>
	/// Input data for one row: name, icon, arrow and click callback. IsCategory selects the
	/// category style and makes the row a title-bar section.
	/// </summary>
	[Serializable]
	public class TableEntry
	{
		public bool IsCategory;
		public string Name;
		public Texture Icon;
		public bool ArrowIconEnabled;
		public Action ButtonCallback;

		public TableEntry ()
		{
		}

		public TableEntry (string name, bool isCategory = false, Texture icon = null, bool arrowIconEnabled = false, Action buttonCallback = null)
		{
			Name = name;
			IsCategory = isCategory;
			Icon = icon;
			ArrowIconEnabled = arrowIconEnabled;
			ButtonCallback = buttonCallback;
		}
	}

	/// <summary>
	/// Remembers each category's row options and its distance from the holder's top, so the title
	/// bar can look them up.
	/// </summary>
	[Serializable]
	class TableCategory
	{
		public TableRowOptions rowOptions;
		public float PosYInTable;
	}

	/// <summary>
	/// Per-style layout authored in virtual screen units and converted to pixels by
	/// TableRowOptions.
	/// </summary>
	[Serializable]
	public class RowParameters
	{
		public float Height;
		public Sprite Sprite;
		public Color Color;
		public Color TextColor;
		public TextAnchor TextAlignment;
		public int TextSize;
		public Vector2 TextOffset;
		public Vector2 IconLocalPosition;
		public Vector2 IconPixelSize;
	}

	/// <summary>
	/// Resolved settings for one row. The constructor scales the style from virtual to real units,
	/// and the caller fills in position, text, icon, callback, parent and width.
	/// </summary>
	struct TableRowOptions
	{
		public Transform Parent;
		public Vector2 LocalPosition;
		public Vector2 Size;
		public Sprite Sprite;
		public Color SpriteColor;
		public string Text;
		public TextAnchor TextAlignment;
		public int TextSize;
		public Vector2 TextOffset;
		public Color TextColor;
		public bool ArrowIconEnabled;
		public Texture Icon;
		public Vector2 IconLocalPosition;
		public Vector2 IconPixelSize;
		public Action ButtonCallback;

		public TableRowOptions (RowParameters rowParams, Vector2 virtualToRealScreenSize) : this()
		{
			TextColor = rowParams.TextColor;

			Sprite = rowParams.Sprite;
			SpriteColor = rowParams.Color;
			Size.y = rowParams.Height * virtualToRealScreenSize.y;
			TextAlignment = rowParams.TextAlignment;
			// Font size is truncated after scaling: 15 at a ratio of 1.5 gives 22.
			TextSize = (int)(rowParams.TextSize * virtualToRealScreenSize.y);
			TextOffset = Vector2.Scale(rowParams.TextOffset, virtualToRealScreenSize);
			IconLocalPosition = Vector2.Scale(rowParams.IconLocalPosition, virtualToRealScreenSize);
			IconPixelSize = Vector2.Scale(rowParams.IconPixelSize, virtualToRealScreenSize);
		}
	}
}
