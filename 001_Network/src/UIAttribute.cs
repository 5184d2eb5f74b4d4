using System;
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;

/// <summary>
/// Base for per-node render effects; each subclass marked Register gets a sequential ID at startup
/// and is created by that ID.
/// </summary>
public abstract class UIAttribute
{
	/// <summary>
	/// Всегда вставлять последним атрибутов - это тоже атрибут
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)] public class Register : Attribute {}
	
	public abstract int TypeID{get;}
	public abstract void Apply(UIMaterial _Material); // Этот метод вызывается перед каждой отрисовкой

	/// <summary>
	/// Counts registered types; IDs run 0..m_Quantity-1, so it also sizes the per-material
	/// attribute array.
	/// </summary>
	private static int m_Quantity = 0; // внутренний счетчик, 
	                                   // ненужный нам, но необходимый чтобы посчитать количество атрибутов
	private static Dictionary<int,Type> m_TypesByID;
	
	static UIAttribute() // статический конструктор, вызывается однажды, при первом обращении к классу
	{
		// Создаем соответствие между типа атрибута и его идентификатором.
		// Идентификатор записывается в статическое поле ID каждого типа атрибута
		m_TypesByID = new Dictionary<int, Type>();
		
		// Scans every loaded assembly; IDs follow scan order, so they are not stable across builds
		// and must not be saved.
		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		foreach( var assembly in assemblies ) {
			try {
				Type[] types = assembly.GetTypes();
				foreach(Type type in types)	{
					// Types marked Register without a public static ID field get no ID and are
					// never counted.
					if( type.IsDefined(typeof(Register),false) )
					{
						// Делаем так, чтобы не нужно было руками увеличивать ID. Помним, что когда полей не задано - ID может не существовать
						FieldInfo fi_id = type.GetField("ID", BindingFlags.Public|BindingFlags.Static);
						if( fi_id != null )
						{
							int ID = m_Quantity ++;
							fi_id.SetValue( null, ID );
							// Only reachable once per type, so Add never meets a duplicate key.
							m_TypesByID.Add( ID, type );
						}					
						else
						{
							Print.LogError("Cant find ID field in UIAttribute class");
						}

					}
				}
			} catch(Exception) {} // Если типы сборки получить не получилось, просто перейдем к следующей
		}
	}
	
	/// <summary>
	/// Создание атрибут по его идентификатору
	/// </summary>
	public static UIAttribute Create( int _TypeID, UINode _Root )
	{
		Type type = null;
		m_TypesByID.TryGetValue(_TypeID,out type);
		if( type == null )
		{
			Print.LogError("Cant find attribute type: " + _TypeID );
			return null;	
		}
		
		// Every registered type must have a constructor taking a single UINode, or this throws;
		// UIAttributeScratching does not have one.
		return Activator.CreateInstance( type, new object[] { _Root } ) as UIAttribute;
	}
	
	/// <summary>
	/// Создание пустого массива атрибутов
	/// </summary>
	public static UIAttribute[] CreateDefault()
	{
		// One slot per attribute type, indexed by ID; empty slots stay null.
		return new UIAttribute[ m_Quantity ];
	}
	
	/// <summary>
	/// Количество атрибутов
	/// </summary>
	public static int Quantity { get { return m_Quantity; } }
	
	
	
	private UINode m_Root;
	private int m_References = 0;
		
	public UIAttribute( UINode _Root )
	{		
		m_Root = _Root;
	}
	
	public virtual int References
	{ 
		get
		{
			return m_References;
		}
		set
		{
			m_References = value;
		}
	}
	
	public UINode Root { get { return m_Root; } }
	
	public virtual void Prepare( UIMaterial _Material )	{ }

	/// <summary>
	/// True when the parent node holds this exact instance for the same type, that is the attribute
	/// is shared down from the parent.
	/// </summary>
	protected bool IsChildFor( UIAttribute _Attribute )
	{
		if( Root.IsNotNULL() && Root.Parent.IsNotNULL() )
		{
			UIAttribute parent_attribute = Root.Parent.GetAttribute( _Attribute.TypeID );
			return parent_attribute == _Attribute;
		}
		
		return false;
	}
}
