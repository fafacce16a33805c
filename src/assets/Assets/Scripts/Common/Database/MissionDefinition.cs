/*
 * Converts a Mission to and from XML text by reflecting over public instance fields, and defines
 * the record classes that a mission is built from. WriteToFile creates a namespaced root with a
 * version attribute, then SerializeObject and SerializeField walk the object graph recursively.
 * ReadFromFile checks the root and the version, then DeserializeObject and DeserializeField fill
 * an existing object in place, mirroring the writer's branches. Scalars become attributes on the
 * parent element, while nested records and arrays become child elements named after their field.
 * Fields marked NotSaveable are skipped in both directions.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using UnityEngine;

namespace MissionFormat
{
  /// <summary>
  /// MissionRecord lets fields of this type nest as child elements. Its Vector3 fields nest through
  /// AllowedUnityTypes, e.g. Point becomes &lt;Point x="1" y="0" z="2.5" /&gt;.
  /// </summary>
  [Serializable, MissionRecord]
  public class StartingBlock
  {
    [Tooltip("Set the direction the loaded vehicle looks at. (Visualized by a blue ray starting from the StartPoint)")]
    public int Orientation = 0;
    [Tooltip("Set the position the loaded vehicle spawns. (Visualized by a blue sphere)")]
    public Vector3 Point = Vector3.zero;
    [Tooltip("Set the distance that must be covered before the camera mode release the static mode. If the player complete the first zone, the camera mode automatically resets.")]
    public float CamReleaseDistance = 5.0F;
    public Vector3 CamSelfPoint = Vector3.one;
    public Vector3 CamLookPoint = Vector3.zero;
  }

  /// <summary>
  /// The Range attributes only constrain the inspector: DeserializeField writes parsed values
  /// straight into the fields without clamping them to these ranges.
  /// </summary>
  [Serializable, MissionRecord]
  public class ConditionBlock
  {
    [Tooltip("Allows to in- or decrease the base mission lifes.")]
    [Range(-2, 15)]
    public int AddLife = 0;
    [Tooltip("Set the time you need to complete this mission.\n\nTime Rating(above 5/10):\n   - Scales from BestTime to AverageTime\n\nTime Rating(below 5/10):\n   - Scales from AverageTime to TimeLeast\n\n*TimeLeast = Average+((Average-Best)*2))")]
    public int AuthorTime = 60;
    [Tooltip("Define(in percent) how much time should be added to get best(10/10) time rating. (Default 15 | 0 means keep author time)")]
    [Range(0, 100)]
    public int TimeBestOffset = 12;
    [Tooltip("Define(in percent) how much time should be added to get average(5/10) time rating. (Default 30)\n\nThis value must be GREATER than above! If not it will be forced to TimeBestOffset + 15%!")]
    [Range(24, 200)]
    public int TimeAverageOffset = 24;
    [Tooltip("The greater the author time the more damping affects the average and least mission time. This value defines how strong the damping get damped xD [x/(const+((x/const)*damp)]")]
    [Range(.5F, 10)]
    public float TimeOffsetDamper = 1.0F;
    [Tooltip("En- disable a achievement for this mission.")]
    public OptionalTask.TypeCollection Type = OptionalTask.TypeCollection.NoTask;
    public float Speed = 10;
    public float Distance = 10;
    [Tooltip("Below  0 = Use author time.\nEqual   0 = Use best time.\nBelow 10 = Use average time.")]
    public float Timer = 10;
  }

  /// <summary>
  /// TransformData nests only if its type carries MissionRecordAttribute. Otherwise SerializeField
  /// logs a warning and the field is left out of the file.
  /// </summary>
  [Serializable, MissionRecord]
  public class ObstacleBlock
  {
    public ObstacleTypes Type = 0;
    public AbstractTransform TransformData;
  }

  [Serializable, MissionRecord]
  public class NpcDynamicBlock
  {
    public NpcCarTypes Type = 0;
    public AbstractTransform TransformData;
    public Areal StartZone;
    public NpcStooge.ContactCollection doOnContact;
    public NpcStooge.TaskCollection initDir;
    /// <summary>
    /// Written as a WaypointData element with one "e" child per non-null item. Indices count only
    /// written items, so [a, null, b] is written as _index 0 and 1 and reads back as a two-item
    /// array.
    /// </summary>
    public WaypointProperty[] WaypointData;
    public int ColorId = 1;
  }

  [Serializable, MissionRecord]
  public class NpcStaticBlock
  {
    public NpcCarTypes Type = 0;
    public AbstractTransform TransformData;
    public int ColorId = 1;
  }

  [Serializable, MissionRecord]
  public class ZoneBlock
  {
    public ZoneTypes Type = 0;
    public AbstractTransform TransformData;
    public int Id;
    public ZoneControl.SectionTimeTypes TimerType = 0;
    public bool isForTrailer;
    public int TimeAuthor = 600;
    [Range(0, 100)]
    public int TimeBestOffset = 20;
    [Range(50, 200)]
    public int TimeTotalOffset = 80;
  }

  [Serializable, MissionRecord]
  public class HintBlock
  {
    public HintPointControl.HintTypes Type = 0;
    public AbstractTransform TransformData;
    public int OnId;
    public int OffId = 20;
  }

  [Serializable, MissionRecord]
  public class WaypointProperty
  {
    /// <summary>
    /// Each field name is used as the XML attribute or element name, so renaming a field means
    /// existing files no longer fill it and it keeps its default.
    /// </summary>
    public AbstractTransform TransfromData;
    public float maxKmh = 0;
    public float maxReverseKmh;
    public float collectRange;
    public float WaitTime = 0;
    public NpcStoogePoint.ArrivalOrders OnArrival = 0;
    public int autoID = 0;
  }

  public static class MissionDefinition
  {
    /// <summary>
    /// Every element is created in this namespace, and ReadFromFile rejects a root element in any
    /// other namespace.
    /// </summary>
    private const string XmlNamespace = "urn:ValleyParkingMission";
    /// <summary>
    /// These Unity structs are nested through their public fields even though they carry no
    /// MissionRecordAttribute. This list is consulted only for single fields, not for array element
    /// types.
    /// </summary>
    private static readonly Type[] AllowedUnityTypes = new Type[] {
      typeof(Vector2),
      typeof(Vector3),
      typeof(Vector4),
      typeof(Quaternion),
      typeof(Rect)
    };

    /// <summary>
    /// Returns the whole document as a string. Saving to a MemoryStream and decoding the bytes as
    /// UTF-8 produces the text.
    /// </summary>
    public static string WriteToFile(this Mission mission)
    {
      XmlDocument doc = new XmlDocument();
      XmlElement root = doc.CreateElement("Mission", XmlNamespace);
      // Must stay in step with ReadFromFile, which rejects any version number above 1.
      root.SetAttribute("_Version", "1");
      doc.AppendChild(root);

      SerializeObject(mission, root);

      using (MemoryStream stream = new MemoryStream())
      {
        doc.Save(stream);
        return Encoding.UTF8.GetString(stream.ToArray());
      }
    }

    /// <summary>
    /// Fills targetMission in place, so fields with no matching attribute or element mostly keep
    /// their current values. String fields are the exception: a missing attribute reads as "" and
    /// overwrites them.
    /// </summary>
    public static void ReadFromFile(this Mission targetMission, string missionDef)
    {
      // Input shorter than 80 characters only logs a warning and returns without throwing, so
      // targetMission is left untouched.
      if (missionDef.Length < 80)
      {
        UnityEngine.Debug.LogWarning("File content might not fit the minimum requirements!");
        return;
      }

      XmlDocument doc = new XmlDocument();
      // With no resolver, external resources referenced by the document are not fetched.
      doc.XmlResolver = null;
      doc.LoadXml(missionDef);
      if (doc.DocumentElement.LocalName != "Mission" || doc.DocumentElement.NamespaceURI != XmlNamespace)
        throw new ArgumentException("Invalid Mission definition.");

      // GetAttribute returns "" when the attribute is absent, so a missing version fails TryParse
      // and throws. Values of 0 or below pass the check.
      if (!int.TryParse(doc.DocumentElement.GetAttribute("_Version") ?? String.Empty, out int version) || version > 1)
        throw new ArgumentException("This version of the program can only read Mission definitions up to version 1.");

      DeserializeObject(doc.DocumentElement, targetMission);
    }

    /// <summary>
    /// Only public instance fields are written; properties and non-public fields never appear in
    /// the XML. A null obj leaves the element empty.
    /// </summary>
    private static void SerializeObject(object obj, XmlElement into)
    {
      if (obj == null)
        return;

      foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        if (field.GetCustomAttributes(typeof(NotSaveableAttribute), true).Length == 0)
          SerializeField(field, obj, into);
    }

    /// <summary>
    /// Routes each field by its type: arrays, then enums, primitives, structs, strings and record
    /// classes. DeserializeField uses the same order, so each value is read back from the place it
    /// was written.
    /// </summary>
    private static void SerializeField(FieldInfo field, object obj, XmlElement into)
    {
      Type type = field.FieldType;
      object val = field.GetValue(obj);

      // A null value writes nothing, so on reading the field keeps whatever the target already
      // holds.
      if (val == null)
        return;

      // special case: array
      if (type.IsArray) {
        // An empty array is omitted entirely, so reading keeps the target's existing array rather
        // than creating an empty one.
        if (((Array)val).Length == 0)
          return;
        XmlElement elem = into.OwnerDocument.CreateElement(field.Name, XmlNamespace);

        Type elemType = type.GetElementType();
        // Elements of these types are stored as a _value attribute. Any other element type must
        // carry MissionRecordAttribute.
        bool autoSerializedElement = elemType.IsPrimitive || elemType.IsEnum || elemType == typeof(string) || elemType == typeof(DateTime) || elemType == typeof(TimeSpan) || elemType == typeof(Guid);
        // Unity structs are not accepted here, so a Vector3[] field logs this warning and is
        // dropped.
        if (!autoSerializedElement && elemType.GetCustomAttributes(typeof(MissionRecordAttribute), true).Length != 1)
        {
          UnityEngine.Debug.LogWarning("Field " + field.Name + " in " + field.DeclaringType.FullName + " is an array of type " + elemType.FullName + " which is not marked with the MissionRecordAttribute and will therefore not be serialized.");
          return;
        }

        int index = 0;
        foreach (object arrayElem in (Array)val)
        {
          if (arrayElem == null)
            continue;
          XmlElement child = elem.OwnerDocument.CreateElement("e", XmlNamespace);
          // index increases only for written items, so the indices are always consecutive from 0.
          child.SetAttribute("_index", index++.ToString(CultureInfo.InvariantCulture));
          if (autoSerializedElement)
            child.SetAttribute("_value", Convert.ToString(arrayElem, CultureInfo.InvariantCulture)); else
            SerializeObject(arrayElem, child);
          elem.AppendChild(child);
        }

        into.AppendChild(elem);
      }
      // special case: enum
      else if (type.IsEnum)
      {
        // Enums are stored as their underlying number, e.g. a value of 3 becomes "3".
        into.SetAttribute(field.Name, Convert.ToInt64(val).ToString(CultureInfo.InvariantCulture));
      }
      // primitive values (INT, BOOL, FLOAT...)
      else if (type.IsPrimitive)
      {
        // Rounding to three decimals turns 1.23456f into "1.235". Math.Round returns a double
        // here, and reading converts it back to float.
        if (type == typeof(float))
          val = Math.Round((float)val, 3);
        else if (type == typeof(double))
          val = Math.Round((double)val, 3);
        else if (type == typeof(decimal))
          val = Math.Round((decimal)val, 3);
        into.SetAttribute(field.Name, Convert.ToString(val, CultureInfo.InvariantCulture));
      }
      // complex value types
      else if (type.IsValueType)
      {
        // special case: datetime
        if (type == typeof(DateTime))
          into.SetAttribute(field.Name, ((DateTime)val).ToFileTimeUtc().ToString(CultureInfo.InvariantCulture));
        // special case: timespan
        else if (type == typeof(TimeSpan))
          into.SetAttribute(field.Name, ((TimeSpan)val).TotalSeconds.ToString(CultureInfo.InvariantCulture));
        // special case: guid
        else if (type == typeof(Guid))
          into.SetAttribute(field.Name, ((Guid)val).ToString());
        // generic value: must be marked with MissionRecord
        else if (type.GetCustomAttributes(typeof(MissionRecordAttribute), true).Length == 1
          || Array.IndexOf(AllowedUnityTypes, type) != -1)
        {
          // The struct's own fields become attributes of this child element, with float components
          // rounded as above.
          XmlElement elem = into.OwnerDocument.CreateElement(field.Name, XmlNamespace);
          SerializeObject(val, elem);
          into.AppendChild(elem);
        }
        else
          UnityEngine.Debug.LogWarning("Field " + field.Name + " in " + field.DeclaringType.FullName + " is a struct of type " + type.FullName + " which is not marked with the MissionRecordAttribute and will therefore not be serialized.");
      }
      // string value
      else if (type == typeof(string))
      {
        // A null string was already skipped, and reading a missing attribute yields "", so a null
        // string comes back as "".
        into.SetAttribute(field.Name, Convert.ToString(field.GetValue(obj)));
      }
      // object type: must be marked with MissionRecord
      else if (type.GetCustomAttributes(typeof(MissionRecordAttribute), true).Length == 1
        || Array.IndexOf(AllowedUnityTypes, type) != -1)
      {
        XmlElement elem = into.OwnerDocument.CreateElement(field.Name, XmlNamespace);
        SerializeObject(val, elem);
        into.AppendChild(elem);
      }
      else
        UnityEngine.Debug.LogWarning("Field " + field.Name + " in " + field.DeclaringType.FullName + " is of type " + type.FullName + " which is not marked with the MissionRecordAttribute and will therefore not be serialized.");
    }

    /// <summary>
    /// def is the element that holds this object's attributes and its child elements.
    /// </summary>
    private static void DeserializeObject(XmlElement def, object target)
    {
      if (target == null)
        return;

      foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        if (field.GetCustomAttributes(typeof(NotSaveableAttribute), true).Length == 0)
          DeserializeField(field, def, target);
    }

    private static void DeserializeField(FieldInfo field, XmlElement def, object target)
    {
      Type type = field.FieldType;
      string txtvalue;

      // special case: array
      if (type.IsArray)
      {
        Type elemType = type.GetElementType();
        bool autoSerializedElement = elemType.IsPrimitive || elemType.IsEnum || elemType == typeof(string) || elemType == typeof(DateTime) || elemType == typeof(TimeSpan) || elemType == typeof(Guid);
        ArrayList elems = new ArrayList(def.ChildNodes.Count);
        // Looks for a direct child by local name only, ignoring the namespace.
        XmlElement elem = def.SelectSingleNode("node()[local-name() = " + "\'" + field.Name + "\']") as XmlElement;

        if (elem == null)
          return;

        foreach (XmlElement child in elem.ChildNodes)
        {
          if (child.LocalName != "e")
            continue;
          // int.Parse throws if _index is missing or not a number.
          int idx = int.Parse(child.GetAttribute("_index"), CultureInfo.InvariantCulture);
          // Indices must be below the number of child nodes, so two children with indices 0 and 5
          // are rejected. Consecutive indices from the writer always pass.
          if (idx < 0 || idx >= elem.ChildNodes.Count)
            throw new ArgumentException("Invalid Mission definition.");
          // Pads the list with nulls so items can be placed in any order.
          while (elems.Count < idx + 1)
            elems.Add(null);
          if (autoSerializedElement)
          {
            txtvalue = child.GetAttribute("_value");
            elems[idx] = elemType.IsEnum ? Enum.Parse(elemType, txtvalue, true) : Convert.ChangeType(txtvalue, elemType, CultureInfo.InvariantCulture);
          }
          else
          {
            // Requires a public parameterless constructor, which every record class here has
            // implicitly.
            object childObj = Activator.CreateInstance(elemType);
            DeserializeObject(child, childObj);
            elems[idx] = childObj;
          }
        }

        // The length is the highest index plus one. Slots with no item stay at their default
        // value.
        Array array = Array.CreateInstance(elemType, elems.Count);
        for (int i = 0, l = array.Length; i < l; i++)
          if (elems[i] != null)
            array.SetValue(Convert.ChangeType(elems[i], elemType), i);

        field.SetValue(target, array);
      }
      // special case: enum
      else if (type.IsEnum)
      {
        // A missing or empty attribute leaves the field's current value in place.
        txtvalue = def.GetAttribute(field.Name);
        if (!String.IsNullOrEmpty(txtvalue))
          field.SetValue(target, Enum.Parse(type, txtvalue, true));
      }
      // primitive values (INT, BOOL, FLOAT...)
      else if (type.IsPrimitive)
      {
        txtvalue = def.GetAttribute(field.Name);
        if (!String.IsNullOrEmpty(txtvalue))
          field.SetValue(target, Convert.ChangeType(txtvalue, type, CultureInfo.InvariantCulture));
      }
      // complex value types
      else if (type.IsValueType)
      {
        // Only DateTime, TimeSpan and Guid are stored as attributes. Record structs have no
        // attribute, so they fall through to the child-element branch below.
        txtvalue = def.GetAttribute(field.Name);
        if (!String.IsNullOrEmpty(txtvalue))
        {
          // special case: datetime
          if (type == typeof(DateTime))
            field.SetValue(target, DateTime.FromFileTimeUtc(long.Parse(txtvalue, CultureInfo.InvariantCulture)));
          // special case: timespan
          else if (type == typeof(TimeSpan))
            field.SetValue(target, TimeSpan.FromSeconds(double.Parse(txtvalue, CultureInfo.InvariantCulture)));
          // special case: guid
          else if (type == typeof(Guid))
            field.SetValue(target, new Guid(txtvalue));
        }
        // generic value: must be marked with MissionRecord
        else if (type.GetCustomAttributes(typeof(MissionRecordAttribute), true).Length == 1
          || Array.IndexOf(AllowedUnityTypes, type) != -1)
        {
          XmlElement child = def.SelectSingleNode("node()[local-name() = " + "\'" + field.Name + "\']") as XmlElement;
          if (child != null)
          {
            // Built from a fresh default instance, so components missing from the XML become zero:
            // <Point x="1" /> yields (1, 0, 0).
            object childObj = Activator.CreateInstance(type);
            DeserializeObject(child, childObj);
            field.SetValue(target, childObj);
          }
        }
      }
      // string value
      else if (type == typeof(string))
      {
        txtvalue = def.GetAttribute(field.Name);
        // Unlike the other branches, this always assigns, setting "" when the attribute is
        // missing.
        field.SetValue(target, txtvalue);
      }
      // object type: must be marked with MissionRecord
      else if (type.GetCustomAttributes(typeof(MissionRecordAttribute), true).Length == 1
        || Array.IndexOf(AllowedUnityTypes, type) != -1)
      {
        XmlElement child = def.SelectSingleNode("node()[local-name() = " + "\'" + field.Name + "\']") as XmlElement;
        if (child != null)
        {
          // The new instance starts from its field initializers, and only the values present in
          // the child element overwrite them.
          object childObj = Activator.CreateInstance(type);
          DeserializeObject(child, childObj);
          field.SetValue(target, childObj);
        }
      }
    }
  }
}
