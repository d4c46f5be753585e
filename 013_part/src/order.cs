/*
 * Stores an order's id and item description; it is marked serializable so the binary message
 * formatter can write it.
 */
using System;

[Serializable]
public class Order  {
	
	protected Int64 id;
	protected String description;

	/// <summary>
	/// The XML formatter needs a public parameterless constructor to rebuild orders.
	/// </summary>
	public Order() {
	}

	public Int64 OrderId  {
		get  {
			return id;
		}
		set  {
			id = value; 
		}
	}

	public String ItemDescription  {
		get  {
			return description;
		}
		set  {
			description = value; 
		}
	}
}
