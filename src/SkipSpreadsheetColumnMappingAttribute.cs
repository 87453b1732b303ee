using System;

/// <summary>
/// Marks a record field that the spreadsheet import does not map to a column.
/// </summary>
public class SkipSpreadsheetColumnMappingAttribute : Attribute
{
}
