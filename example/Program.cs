// A short console host: it loads the plug-ins and runs them against the stand-in driver, one
// command a line from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using CommLayer;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.ViewModel;
using NetworkLayout;

// One driver serves every command and every opened plug-in, so values written before a later
// "open" stay in its memory.
var driver = new StandInDriver();
// Every non-abstract type in FeatureMtpIndoor's assembly that implements IFeaturePlugin is created
// through its parameterless constructor; interfaces are excluded because they count as abstract.
var plugins = typeof(FeatureMtpIndoor.FeatureMtpIndoor).Assembly.GetTypes()
    .Where(type => typeof(IFeaturePlugin).IsAssignableFrom(type) && !type.IsAbstract)
    .Select(type => (IFeaturePlugin)Activator.CreateInstance(type))
    .ToList();
// Both stay null until "open" succeeds, so any other command before it fails with a null
// reference, which the catch below prints.
FeatureViewModel model = null;
FeatureDataHandlerBase handler = null;

string line;
while ((line = Console.ReadLine()) != null)
{
    // RemoveEmptyEntries keeps repeated spaces from producing empty words. A line of only spaces
    // gives no words and is skipped.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }

    try
    {
        // A command given too few words throws IndexOutOfRangeException on words[n], which is
        // printed like any other error.
        switch (words[0])
        {
            // Syntax: open <feature id> <script id> <version> [Name=value ...], for example "open
            // X Y 1 Ntc1Selectable=true DimStartStopDelta=5".
            case "open":
                var plugin = plugins.FirstOrDefault(candidate => candidate.FeatureId == words[1])
                    ?? throw new ArgumentException($"no plug-in has the feature id {words[1]}");
                var properties = new DeviceProperties();
                // Split('=', 2) leaves any further '=' in the value. A word with no '=' gives a
                // one-element array, so pair[1] throws.
                foreach (var pair in words.Skip(4).Select(word => word.Split('=', 2)))
                {
                    var property = typeof(DeviceProperties).GetProperty(pair[0])
                        ?? throw new ArgumentException($"no driver property {pair[0]}");
                    // Every DeviceProperties property is nullable, so the text is converted to the
                    // underlying type: "DimStartStopDelta=5" becomes the int 5. A property not
                    // named stays null.
                    property.SetValue(properties, Convert.ChangeType(pair[1], Nullable.GetUnderlyingType(property.PropertyType)));
                }

                // The feature id is passed as both the id and the readable name.
                model = plugin.GetViewModel(int.Parse(words[3]), words[1], words[1]);
                plugin.InitializeViewModel(properties, model);
                var script = plugin.GetScript(words[2], driver) ?? throw new ArgumentException($"no script has the id {words[2]}");
                handler = plugin.GetDataHandler(model, null);
                handler.Script = script;
                // Reads and writes go to one node, whose address is part of every key in the
                // driver's memory.
                handler.ReadNode = handler.WriteNode = new NetworkNode { Address = 1 };
                handler.ErrorMessage += (title, message) => Console.WriteLine($"error: {title}{(message == null ? "" : " " + message)}");
                Console.WriteLine($"opened {model.FeatureId} version {model.FeatureVersion} with {script.GetType().Name}");
                break;
            case "set":
                // Syntax: set <dotted path> <value>. For "set Schedule.DimLevel 60" the loop takes
                // model.Schedule, then DimLevel is found to be a Parameter, so its Value is set to
                // 60.
                var path = words[1].Split('.');
                object target = model;
                foreach (var name in path.SkipLast(1))
                {
                    target = Property(target, name).GetValue(target);
                }

                var last = Property(target, path[^1]);
                // When the last property holds a Parameter, its Value is set instead, so a path
                // need not end in ".Value".
                if (last.GetValue(target) is Parameter parameter)
                {
                    target = parameter;
                    last = Property(parameter, "Value");
                }

                // Nothing is validated here; "correct" runs the model's correction and validation.
                last.SetValue(target, Convert.ChangeType(words[2], last.PropertyType));
                Console.WriteLine($"{words[1]} = {last.GetValue(target)}");
                break;
            case "write":
                handler.WriteEnabled();
                handler.WriteConfiguration();
                Console.WriteLine("written");
                break;
            case "read":
                // The read fills a fresh clone, which is compared with the current model on both
                // the enabled flag and the configuration before being copied in. "differs"
                // therefore reports device values that do not match local edits.
                handler.TempModel = (FeatureViewModel)model.Clone();
                handler.ReadEnabled();
                handler.ReadConfiguration();
                var same = model.EqualsViewModelFromDevice(handler.TempModel, true, true);
                model.Copy(handler.TempModel);
                Console.WriteLine($"read: {(same ? "same as" : "differs from")} the view model");
                break;
            case "correct":
                model.ValidateAndCorrect();
                Console.WriteLine("corrected");
                break;
            case "summary":
                foreach (var item in model.Parameters.Values)
                {
                    Summary(item.Serialize(), "");
                }

                break;
            case "show":
                Console.WriteLine($"FeatureEnabled = {model.FeatureEnabled}");
                Console.WriteLine($"IsValid = {model.IsValid}");
                Show(model, "");
                break;
            case "save":
                // Each item's table is copied because a DataTable can belong to only one DataSet.
                // The feature id names the set, each item's name names its table, and the version
                // is kept as an extended property.
                var data = ((IFileDataHandler)handler).GetFeatureData(true);
                if (data.ItemData.Count == 0)
                {
                    Console.WriteLine($"nothing saved to {words[1]}");
                    break;
                }

                var dataSet = new DataSet(data.FeatureId);
                dataSet.ExtendedProperties["FeatureVersion"] = data.FeatureVersion.ToString();
                foreach (var item in data.ItemData.Values)
                {
                    var table = item.FeatureData.Copy();
                    table.TableName = item.ItemName;
                    dataSet.Tables.Add(table);
                }

                // WriteSchema stores the column types, so ReadSchema in "load" restores them.
                dataSet.WriteXml(words[1], XmlWriteMode.WriteSchema);
                Console.WriteLine($"saved {dataSet.Tables.Count} items to {words[1]}");
                break;
            case "load":
                var loaded = new DataSet();
                loaded.ReadXml(words[1], XmlReadMode.ReadSchema);
                // The version is parsed back from its saved string. No feature id extension is
                // restored.
                var featureData = new FeatureData(loaded.DataSetName, null, int.Parse((string)loaded.ExtendedProperties["FeatureVersion"]));
                foreach (DataTable table in loaded.Tables)
                {
                    featureData.ItemData.Add(table.TableName, new FeatureItemData { ItemName = table.TableName, FeatureData = table });
                }

                // A null result leaves the model unchanged and prints nothing here.
                var result = ((IFileDataHandler)handler).SetFeatureData(featureData, true, true);
                if (result != null)
                {
                    model.Copy(result);
                    Console.WriteLine($"loaded {words[1]}");
                }

                break;
            case "memory":
                // Cells never written read as zero anyway, so only nonzero ones are listed, in the
                // sorted order of node, bank and address. The node is not printed.
                foreach (var cell in driver.Memory.Where(cell => cell.Value != 0))
                {
                    Console.WriteLine($"bank 0x{cell.Key.Bank:X4} address 0x{cell.Key.Address:X2} = {cell.Value}");
                }

                break;
            default:
                throw new ArgumentException($"unknown command {words[0]}");
        }
    }
    catch (Exception exception)
    {
        // Reflection's GetValue and SetValue wrap a property's own exception in
        // TargetInvocationException, so the inner message is shown. The loop continues with the
        // next line.
        Console.WriteLine($"error: {(exception as TargetInvocationException)?.InnerException?.Message ?? exception.Message}");
    }
}

// Looks up a public instance property on the object's runtime type and throws ArgumentException
// naming it when there is none.
static PropertyInfo Property(object target, string name)
{
    return target.GetType().GetProperty(name) ?? throw new ArgumentException($"no property {name}");
}

// Prints each parameter that the view model's properties hold, a schedule's one by one.
static void Show(object target, string prefix)
{
    // A parameter with no Value property is walked into through its own Parameter-typed
    // properties, and its name is added to the prefix, giving lines such as "Schedule.DimLevel =
    // 50 Ok".
    foreach (var property in target.GetType().GetProperties().Where(property => typeof(Parameter).IsAssignableFrom(property.PropertyType)))
    {
        var parameter = (Parameter)property.GetValue(target);
        var valueProperty = parameter.GetType().GetProperty("Value");
        if (valueProperty == null)
        {
            Show(parameter, prefix + property.Name + ".");
            continue;
        }

        Console.WriteLine($"{prefix}{property.Name} = {valueProperty.GetValue(parameter)} {parameter.Status} {parameter.StatusMessage}".TrimEnd());
    }
}

// Prints an item as the host passes it on, and its own items indented below it.
static void Summary(SerializedFeatureItemData item, string indent)
{
    // Each level adds two spaces of indent. TrimEnd drops the trailing space left by an empty
    // unit.
    Console.WriteLine($"{indent}{item.Name} = {item.Value} {item.Unit}".TrimEnd());
    foreach (var value in item.ItemValues)
    {
        Summary(value, indent + "  ");
    }
}
