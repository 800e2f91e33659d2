/*
 * Holds one pet's id and its stats as EncryptValue wrappers, and writes them out as a
 * comma-separated line.
 */
using UnityEngine;
using System.Text;

public class Pet {
	public int id = -1;
	
	public EncryptValue locked;
	
	public EncryptValue type;
	
	public EncryptValue level;
	
	public EncryptValue exp;
	
	public EncryptValue[] adds;
	
	public Pet(int id,bool locked,int type,int level,int exp,int[] adds){
		this.id = id;
		// The lock flag is stored as 1 or 0.
		this.locked = new EncryptValue (locked?1:0);
		this.type = new EncryptValue (type);
		this.level = new EncryptValue (level);
		this.exp = new EncryptValue (exp);
		this.adds = new EncryptValue[adds.Length];
	for(int i=adds.Length-1;i >= 0;i--){
			this.adds[i] = new EncryptValue(adds[i]);
		}
	}
	
	public override string ToString ()
	{
		// Writes exp before level, unlike the constructor's order; e.g. Pet(0,true,0,1,0,{10,16})
		// gives 0,1,0,0,1,10,16 once the trailing comma is removed.
		StringBuilder sb = new StringBuilder(string.Empty);
		sb.Append(id);
		sb.Append(",");
		sb.Append(locked.value);
		sb.Append(",");
		sb.Append(type.value);
		sb.Append(",");
		sb.Append(exp.value);
		sb.Append(",");
		sb.Append(level.value);
		sb.Append(",");
		for(int i = 0;i < adds.Length;i++){
			sb.Append(adds[i].value);
			sb.Append(",");
		}
		sb.Remove(sb.Length-1,1);
		return sb.ToString();
	}
}
