/*
 * Builds the parameter table for the body selected in the planet-system view. On enable, and on
 * each change event of that selection, UpdateBody finds the entry for that body in bodyParamList
 * and moves the current rows into a pool. It then fills one row per parameter, reusing pooled rows
 * or instantiating the prefab, and turns the row backgrounds on and off alternately.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEncyclopediaBodyParametersTable : MonoBehaviour
{
	public List<UIEncyclopediaBodyParameters.BodyParameters> bodyParamList;
	public UIEncyclopediaBodyParametersRow rowPrefab;
	public Transform rowsParent;

	List<UIEncyclopediaBodyParametersRow> rows = new List<UIEncyclopediaBodyParametersRow>();
	List<UIEncyclopediaBodyParametersRow> rowsPool = new List<UIEncyclopediaBodyParametersRow>();

	SolarBody body = null;

	public void CreateParameters()
	{
		bodyParamList = UIEncyclopediaBodyParameters.CreateParamsList();
	}
	
	void OnEnable()
	{
		ControlSSS3.A.view_planetSystem.body.change -= UpdateBody;
		ControlSSS3.A.view_planetSystem.body.change += UpdateBody;
		UpdateBody();
    }
	void OnDisable()
	{
		ControlSSS3.A.view_planetSystem.body.change -= UpdateBody;
	}

	public void UpdateBody()
	{
		// An unchanged body means the rows already match, so re-enabling with the same selection
		// does not rebuild them.
		if(body==ControlSSS3.A.view_planetSystem.body.v)return;
		body = ControlSSS3.A.view_planetSystem.body.v;

		UIEncyclopediaBodyParameters.BodyParameters paramsList = null;
		foreach(UIEncyclopediaBodyParameters.BodyParameters param in bodyParamList)
		{
			if(param.body==body)
			{
				paramsList = param;
				break;
			}
		}
		RowsClear();
		// A body with no entry in the list leaves the table empty.
		if(paramsList==null)return;

		// Striping: the first row's background is on, the second off, the third on, and so on.
		bool enable = true;
		foreach(UIEncyclopediaBodyParameters.BodyParameter param in paramsList.parameters)
		{
			AddRow(param).bg.SetActive(enable);
			enable = !enable;
		}
	}

	void RowsClear()
	{
		// Rows are hidden and renamed rather than destroyed, so AddRow can take them back from the
		// pool.
		foreach(UIEncyclopediaBodyParametersRow row in rows)
		{
			row.gameObject.SetActive(false);
			row.name = "RowEmpty";
			rowsPool.Add(row);
		}
		rows.Clear();
	}

	UIEncyclopediaBodyParametersRow AddRow(UIEncyclopediaBodyParameters.BodyParameter param)
	{
		UIEncyclopediaBodyParametersRow row;

		if(rowsPool.Count>0)
		{
			row = rowsPool[0];
			rowsPool.RemoveAt(0);
		}
		else
		{
			row = Instantiate(rowPrefab);
			row.transform.SetParent(rowsParent,false);
		}
		rows.Add(row);
		row.SetParam(param);
		row.name = "Row_"+param.type.ToString();
		// Pooled rows keep their old sibling position, so each row is moved to the end to make the
		// order follow the parameter list.
		row.transform.SetAsLastSibling();
		row.gameObject.SetActive(true);

		return row;
	}
}
