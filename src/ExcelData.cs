/*
 * Holds a serialisable list of ExcelItem entries as a ScriptableObject asset.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExcelData : ScriptableObject {
	public List<ExcelItem> excelItem;
}
