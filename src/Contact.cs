/*
 * Builds a contact from a dictionary: Name joins first and last with a space, Number comes from
 * mobile, and absent keys are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class Contact
{
  public Contact(Dictionary<string, object> a_data)
  {
    parseData(a_data);
  }
  
  // Properties
  public string Name { get; set; }
  public string Number { get; set; }

  // Methods
  protected void parseData(Dictionary<string, object> a_data)
  {
    if(a_data.ContainsKey("first"))
      this.Name = (string)a_data["first"];
    if(a_data.ContainsKey("last"))
      this.Name += " " + (string)a_data["last"];
    if(a_data.ContainsKey("mobile"))
      this.Number = (string)a_data["mobile"];
  }
}
