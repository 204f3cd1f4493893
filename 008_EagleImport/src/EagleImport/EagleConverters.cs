/*
 * Turns one XML library file into two text outputs: device lines written to file_devices and
 * footprint blocks written to file_packages. LibraryFileProcessor is the fold step for a whole
 * file. It loads the document, builds the layer map and the shape converters, and folds
 * DeviceSetFolder over the device sets, which in turn folds DeviceFolder over each set's devices.
 * It then folds PackageWriter over the packages, and PackageWriter folds DrawCommandFolder over
 * each package's children. All steps share one CEagleImporter for attribute reading, ID building,
 * text cleanup and the status window. The numbered *Format and *Stage classes wrap curried printf
 * functions one argument at a time, and the *CoordSequence classes lazily read a fixed list of
 * numeric attributes from one element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using NativeBridge;
using FSHARP;

namespace EagleImport
{
    internal static partial class EagleConverters
    {
        /// <summary>
        /// Two-argument function object that forwards to Importer.Replace with its stored marker,
        /// then the replacement text, then the string to edit. The replacement comes before the
        /// text, so applying it to one replacement gives a function that can run on any number of
        /// strings. Its body is the same as every other ReplacerFor* class, so the marker it
        /// handles is set only by what the constructor receives.
        /// </summary>
        [Serializable]
        internal sealed class ReplacerForDevsetName : OptimizedClosures.FSharpFunc<string, string, string>
        {
            /// <summary>
            /// Importer whose Replace method does the substitution; this object adds no logic of
            /// its own.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Set by the constructor and passed to Replace as its first argument on every call.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string marker;

            [DebuggerNonUserCode]
            internal ReplacerForDevsetName(CEagleImporter importer, string marker)
            {
                this.Importer = importer;
                this.marker = marker;
            }
            /// <summary>
            /// replacer is the substitute text and str the string searched. The result is whatever
            /// Importer.Replace returns, so matching rules and the handling of an empty replacer
            /// come from there.
            /// </summary>
            public override string Invoke(string replacer, string str)
            {
                return this.Importer.Replace(this.marker, replacer, str);
            }
        }
        /// <summary>
        /// Same forwarding shape as ReplacerForDevsetName. It calls Importer.Replace with the
        /// stored marker, the replacement and the target string, in that order.
        /// </summary>
        [Serializable]
        internal sealed class ReplacerForDevsetDescr : OptimizedClosures.FSharpFunc<string, string, string>
        {
            /// <summary>
            /// Shared importer; Replace on it performs the actual edit.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Marker text given to Replace on each call; fixed when the object is built.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string marker;

            [DebuggerNonUserCode]
            internal ReplacerForDevsetDescr(CEagleImporter importer, string marker)
            {
                this.Importer = importer;
                this.marker = marker;
            }

            /// <summary>
            /// Returns Importer.Replace(marker, replacer, str) unchanged; an exception from Replace
            /// propagates to the caller.
            /// </summary>
            public override string Invoke(string replacer, string str)
            {
                return this.Importer.Replace(this.marker, replacer, str);
            }
        }
        /// <summary>
        /// Forwarder to Importer.Replace that keeps one marker. It differs from the other replacers
        /// only in its name, so its role depends on the marker it is built with.
        /// </summary>
        [Serializable]
        internal sealed class ReplacerForDeviceName : OptimizedClosures.FSharpFunc<string, string, string>
        {
            /// <summary>
            /// Importer that owns Replace.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Marker passed through to Replace as the first argument.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string marker;

            [DebuggerNonUserCode]
            internal ReplacerForDeviceName(CEagleImporter importer, string marker)
            {
                this.Importer = importer;
                this.marker = marker;
            }
            /// <summary>
            /// Partial application on the replacement alone yields a string-to-string function, so
            /// callers can prepare one substitution and apply it later.
            /// </summary>
            public override string Invoke(string replacer, string str)
            {
                return this.Importer.Replace(this.marker, replacer, str);
            }
        }
        /// <summary>
        /// Marker-replacing function object of the same shape as the other ReplacerFor* classes.
        /// Its two Invoke arguments are the replacement, then the text.
        /// </summary>
        [Serializable]
        internal sealed class ReplacerForPackageName : OptimizedClosures.FSharpFunc<string, string, string>
        {
            /// <summary>
            /// Importer used for the Replace call.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Marker that Replace searches for in the text.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string marker;

            [DebuggerNonUserCode]
            internal ReplacerForPackageName(CEagleImporter importer, string marker)
            {
                this.Importer = importer;
                this.marker = marker;
            }
            /// <summary>
            /// Each call is independent: nothing is stored between calls, so one instance can be
            /// reused for any number of strings.
            /// </summary>
            public override string Invoke(string replacer, string str)
            {
                return this.Importer.Replace(this.marker, replacer, str);
            }
        }
        /// <summary>
        /// Forwards to Importer.Replace with a fixed marker. Only the constructor argument
        /// distinguishes it from the other replacers.
        /// </summary>
        [Serializable]
        internal sealed class ReplacerForPackageDescr : OptimizedClosures.FSharpFunc<string, string, string>
        {
            /// <summary>
            /// Importer providing Replace.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Marker handed to Replace on every call.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string marker;

            [DebuggerNonUserCode]
            internal ReplacerForPackageDescr(CEagleImporter importer, string marker)
            {
                this.Importer = importer;
                this.marker = marker;
            }
            /// <summary>
            /// The argument order (replacement, text) matches the other replacers, so they are
            /// interchangeable wherever an FSharpFunc&lt;string, string, string&gt; is expected.
            /// </summary>
            public override string Invoke(string replacer, string str)
            {
                return this.Importer.Replace(this.marker, replacer, str);
            }
        }
        /// <summary>
        /// Last of the six marker forwarders; it holds an importer and a marker and delegates every
        /// call to Importer.Replace.
        /// </summary>
        [Serializable]
        internal sealed class ReplacerForItemDescr : OptimizedClosures.FSharpFunc<string, string, string>
        {
            /// <summary>
            /// Importer whose Replace is called.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Marker text given to Replace first.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public string marker;

            [DebuggerNonUserCode]
            internal ReplacerForItemDescr(CEagleImporter importer, string marker)
            {
                this.Importer = importer;
                this.marker = marker;
            }
            /// <summary>
            /// Result comes straight from Importer.Replace(marker, replacer, str).
            /// </summary>
            public override string Invoke(string replacer, string str)
            {
                return this.Importer.Replace(this.marker, replacer, str);
            }
        }
        /// <summary>
        /// Leaves a description unchanged unless its length exceeds
        /// Importer.MAX_ITEM_DESCRIPTION_LEN. In that case the full text is kept and an error
        /// suffix is appended, so the entry is marked rather than cut. A string exactly at the
        /// limit passes: with a limit of 10, a 10-character text comes back as is and an
        /// 11-character text gets the suffix.
        /// </summary>
        [Serializable]
        internal sealed class DescriptionLengthGuard : FSharpFunc<string, string>
        {
            /// <summary>
            /// Supplies MAX_ITEM_DESCRIPTION_LEN; the limit is read on every call, not copied at
            /// construction.
            /// </summary>
            public CEagleImporter Importer;

            [DebuggerNonUserCode]
            internal DescriptionLengthGuard(CEagleImporter importer)
            {
                this.Importer = importer;
            }
            /// <summary>
            /// DeviceFolder calls this on the fully assembled description, after marker replacement
            /// and the underscore and space cleanup, so the limit applies to the cleaned text.
            /// </summary>
            public override string Invoke(string desc)
            {
                // The comparison is strictly greater-than, and the appended suffix makes the
                // returned string longer than the limit.
                if (StringModule.Length(desc) > this.Importer.MAX_ITEM_DESCRIPTION_LEN)
                {
                    return desc + "***ERROR: too long";
                }
                return desc;
            }
        }
        /// <summary>
        /// Innermost link of the four-string wrapper chain: it hands its one argument to Inner and
        /// returns Inner's string result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class ForwardFunc1 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ForwardFunc1(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Final application; its return value is the finished device line.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Second link of the chain: each Invoke applies Inner to one string and wraps the partial
        /// result in ForwardFunc1, leaving one argument to go.
        /// </summary>
        [Serializable]
        internal sealed class ForwardFunc2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal ForwardFunc2(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns a new wrapper per call, so partial results never share state between
            /// devices.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                return new EagleConverters.ForwardFunc1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Third link: consumes one string and wraps what is left in ForwardFunc2, which still
        /// expects two more strings.
        /// </summary>
        [Serializable]
        internal sealed class ForwardFunc3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal ForwardFunc3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Passes the value to Inner first, then wraps, so arguments are applied strictly left
            /// to right.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                return new EagleConverters.ForwardFunc2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outermost wrapper around the four-string printf function built in DeviceFolder.
        /// InvokeFast feeds it the device ID, description, designator and footprint ID in that
        /// order, matching the four %s of the device line format.
        /// </summary>
        [Serializable]
        internal sealed class ForwardFunc4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal ForwardFunc4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Peels the first argument and returns ForwardFunc3 for the remaining three.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                return new EagleConverters.ForwardFunc3(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Fold step over the devices of one device set. The accumulator is (device lines so far,
        /// running device count, package names seen). Each call resolves the device's package,
        /// chooses the device name, assembles and guards the description from the importer's
        /// template, and appends one device line.
        /// </summary>
        [Serializable]
        internal sealed class DeviceFolder : OptimizedClosures.FSharpFunc<Tuple<string, int, FSharpList<string>>, XElement, Tuple<string, int, FSharpList<string>>>
        {
            /// <summary>
            /// Shared importer used for attribute reads, ID creation, text cleanup and the marker
            /// replacers.
            /// </summary>
            public CEagleImporter Importer;

            /// <summary>
            /// Index of the library file being converted. It goes to MakeFootprintID together with
            /// the package name, which are the same inputs PackageWriter uses for the footprint
            /// tag.
            /// </summary>
            public int files_count;

            /// <summary>
            /// The library's packages element; each device's package attribute is looked up among
            /// its children by name.
            /// </summary>
            public XElement PackagesSection;

            /// <summary>
            /// Raw name attribute of the device set; it is the prefix of every full device name
            /// built here.
            /// </summary>
            public string DevicesSetName;

            /// <summary>
            /// Text written into each line's dname attribute. DeviceSetFolder passes the set's
            /// prefix attribute, or U when reading it fails.
            /// </summary>
            public string Designator;

            /// <summary>
            /// Number of all child elements under the set's devices node. It is counted before
            /// DeviceSequence drops devices with an empty package, so it can exceed the number of
            /// devices this fold sees.
            /// </summary>
            public int DevicesCount;

            /// <summary>
            /// Set description after PrepareDescriptionItem; it replaces the device-set description
            /// marker in the template.
            /// </summary>
            public string DeviceSetDescrItem;

            /// <summary>
            /// Set name after PrepareDescriptionItem; it replaces the device-set name marker.
            /// DevicesSetName keeps the raw form used for IDs.
            /// </summary>
            public string DevicesSetNameItem;

            [DebuggerNonUserCode]
            internal DeviceFolder(CEagleImporter importer, int files_count, XElement PackagesSection, string DevicesSetName, string Designator, int DevicesCount, string DeviceSetDescrItem, string DevicesSetNameItem)
            {
                this.Importer = importer;
                this.files_count = files_count;
                this.PackagesSection = PackagesSection;
                this.DevicesSetName = DevicesSetName;
                this.Designator = Designator;
                this.DevicesCount = DevicesCount;
                this.DeviceSetDescrItem = DeviceSetDescrItem;
                this.DevicesSetNameItem = DevicesSetNameItem;
            }
            /// <summary>
            /// One call converts one device. It returns the text with one more line appended, the
            /// count plus one, and the package name pushed onto the list.
            /// </summary>
            public override Tuple<string, int, FSharpList<string>> Invoke(Tuple<string, int, FSharpList<string>> tupledArg, XElement device)
            {
                string devicesText = tupledArg.Item1;
                int devicesNum = tupledArg.Item2;
                FSharpList<string> items = tupledArg.Item3;
                // Every device reaching this step passed DeviceSequence's check that this
                // attribute is not empty.
                string packageName = this.Importer.GetAttr("package", device);
                // The package element is found by matching its name attribute to the device's
                // package reference inside PackagesSection.
                XElement package = this.Importer.GetChldNodeByAttr("name", packageName, this.PackagesSection);
                // The footprint ID is derived from the package name and the file index only, so
                // all devices on the same package in one file point at the same footprint.
                string footprintId = this.Importer.MakeFootprintID(packageName, this.files_count);
                string packageDescr;
                // Any exception while finding or reading the package's description child leaves
                // packageDescr empty instead of stopping the file.
                try
                {
                    packageDescr = this.Importer.GetChldNode("description", package).Value.ToString();
                }
                catch (Exception)
                {
                    packageDescr = "";
                }
                // Device name may be empty, as for a single unnamed variant; the branches below
                // handle that case.
                string deviceName = this.Importer.GetAttr("name", device);
                string fullDeviceName;
                // With a count of one, the set name alone is used. Otherwise the device name is
                // appended, or the package name when the device name is empty. Set LM78 with
                // devices 05 and 12 gives LM7805 and LM7812, and a nameless device on package
                // TO220 gives LM78TO220.
                if (this.DevicesCount == 1)
                {
                    fullDeviceName = this.DevicesSetName;
                }
                else if (string.Equals(deviceName, ""))
                {
                    fullDeviceName = this.DevicesSetName + packageName;
                }
                else
                {
                    fullDeviceName = this.DevicesSetName + deviceName;
                }
                // The ID comes from the full device name, so two devices that end up with the same
                // full name get IDs built from identical input.
                string deviceId = this.Importer.MakeDeviceID(fullDeviceName);
                // Package description, package name and device name each pass through
                // PrepareDescriptionItem before being put into the template.
                string item_desc = this.Importer.PrepareDescriptionItem(packageDescr);
                string item_name = this.Importer.PrepareDescriptionItem(packageName);
                FSharpFunc<string, string> guardLength = new EagleConverters.DescriptionLengthGuard(this.Importer);
                string dev_desc = this.Importer.PrepareDescriptionItem(deviceName);
                // The template holds markers; the five steps below each substitute one. Order
                // matters only when an inserted value contains another marker's text, because a
                // later step would then replace inside it.
                string pattern = this.Importer.m_ItemDescriptionPattern;
                // Each replacer is applied to its value first and then to the running text, giving
                // a chain: template, then set name, set description, device name, package name,
                // package description.
                string withDevsetName = this.Importer.ReplaceDevsetNameMarker.Invoke(this.DevicesSetNameItem).Invoke(pattern);
                string withDevsetDescr = this.Importer.ReplaceDevsetDescrMarker.Invoke(this.DeviceSetDescrItem).Invoke(withDevsetName);
                string withDeviceName = this.Importer.ReplaceDeviceNameMarker.Invoke(dev_desc).Invoke(withDevsetDescr);
                string withPackageName = this.Importer.ReplacePackageNameMarker.Invoke(item_name).Invoke(withDeviceName);
                string withPackageDescr = this.Importer.ReplacePackageDescrMarker.Invoke(item_desc).Invoke(withPackageName);
                // Underscores are undoubled before spaces, and the result goes to the length
                // guard, so the guard measures the cleaned text.
                string undoubled = this.Importer.UndoubleSpaces(this.Importer.UndoubleUnderscores(withPackageDescr));
                string description = guardLength.Invoke(undoubled);
                // Device line format: the device ID becomes the element name, followed by desc,
                // dname and package attributes and a newline.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> lineFormat = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("<%s desc=\"%s\" dname=\"%s\" package=\"%s\"/>\n"));
                // InvokeFast supplies all four arguments at once through the ForwardFunc4 chain.
                string deviceLine = FSharpFunc<string, string>.InvokeFast<string, string, string>(new EagleConverters.ForwardFunc4(lineFormat), deviceId, description, this.Designator, footprintId);
                // Cons puts the newest package name at the head, so the list runs in reverse
                // device order and keeps duplicates. PackageWriter only tests membership, so
                // neither affects it.
                return new Tuple<string, int, FSharpList<string>>(devicesText + deviceLine, devicesNum + 1, FSharpList<string>.Cons(packageName, items));
            }
        }
        /// <summary>
        /// Lazy sequence over the children of Devices that have a non-empty package attribute as
        /// read by GetAttr. StateIndex tracks progress: 0 before the first step, 1 just after the
        /// enumerator is created inside GenerateNext, 2 after a device has been yielded, 3 once
        /// finished. DeviceSetFolder turns it into a list right away, so filtering happens before
        /// any device is converted.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class DeviceSequence : GeneratedSequenceBase<XElement>
        {
            /// <summary>
            /// Importer whose GetAttr reads the package attribute during filtering.
            /// </summary>
            public CEagleImporter Importer;

            /// <summary>
            /// The devices element of one set; only its direct children are candidates.
            /// </summary>
            public XElement Devices;

            /// <summary>
            /// Child enumerator. It exists only between the first GenerateNext and the end or
            /// Close, and is null in state 0 and after finishing.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<XElement> @enum;

            /// <summary>
            /// Progress marker described on the class; CheckClose and Close decide from it whether
            /// an enumerator may be open.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateIndex;

            /// <summary>
            /// Last device yielded, exposed through LastGenerated; reset to null when the sequence
            /// ends.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public XElement current;

            /// <summary>
            /// Every construction in this file passes null, 0 and null, so each instance starts
            /// from scratch.
            /// </summary>
            public DeviceSequence(CEagleImporter importer, XElement Devices, IEnumerator<XElement> @enum, int stateIndex, XElement current)
            {
                this.Importer = importer;
                this.Devices = Devices;
                this.@enum = @enum;
                this.StateIndex = stateIndex;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 with current set to the next matching device, or 0 when none remain. In
            /// state 0 it opens the enumerator; in state 2 it resumes after the device it last
            /// returned. Non-matching children are skipped inside the same call, so one call may
            /// advance the enumerator many times.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<XElement> next)
            {
                // Once finished, every further call falls through to the end value and keeps
                // returning 0.
                if (this.StateIndex != 3)
                {
                    // State 1 on entry only occurs if an earlier call threw before its first
                    // match. That path skips the scan and goes straight to disposal.
                    if (this.StateIndex != 1)
                    {
                        if (this.StateIndex != 2)
                        {
                            // Elements() walks direct children in document order, so devices keep
                            // the order of the file.
                            this.@enum = this.Devices.Elements().GetEnumerator();
                            this.StateIndex = 1;
                        }
                        // The loop continues past devices whose package text is empty and stops
                        // only at a match or the end.
                        while (this.@enum.MoveNext())
                        {
                            XElement device = this.@enum.Current;
                            string attr = this.Importer.GetAttr("package", device);
                            // Devices without a package reference are skipped here, so they get no
                            // device line.
                            if (!string.Equals(attr, ""))
                            {
                                // State 2 before returning marks the enumerator as open, which
                                // makes CheckClose true until the end or Close.
                                this.StateIndex = 2;
                                this.current = device;
                                return 1;
                            }
                        }
                    }
                    // Reached when the children run out or when entering in state 1; the
                    // enumerator is disposed and dropped so it is not disposed a second time.
                    this.StateIndex = 3;
                    LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<XElement>>(this.@enum);
                    this.@enum = null;
                }
                // Clearing current means LastGenerated gives null after the end.
                this.current = null;
                return 0;
            }

            /// <summary>
            /// Disposes the enumerator if one may be open and marks the sequence finished. State is
            /// set to 3 before Dispose, so the loop runs once even if Dispose throws, and the
            /// caught exception is rethrown after the loop.
            /// </summary>
            public override void Close()
            {
                Exception closeError = null;
                while (this.StateIndex != 3)
                {
                    try
                    {
                        // In state 0 no enumerator exists yet, so only the state and current are
                        // reset.
                        if (this.StateIndex != 0)
                        {
                            this.StateIndex = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<XElement>>(this.@enum);
                        }
                        this.StateIndex = 3;
                        this.current = null;
                    }
                    catch (Exception ex)
                    {
                        closeError = ex;
                    }
                }
                // An exception from Dispose is delayed until the state is final, so a later Close
                // call does nothing.
                if (closeError != null)
                {
                    throw closeError;
                }
            }

            /// <summary>
            /// True only in states 1 and 2, the states in which an enumerator may still be open and
            /// Close has work to do.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.StateIndex)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }
            /// <summary>
            /// Meaningful only right after GenerateNext returned 1.
            /// </summary>
            [DebuggerNonUserCode]
            public override XElement LastGenerated
            {
                get { return this.current; }
            }
            /// <summary>
            /// Each new enumeration gets its own object in state 0 that shares Importer and
            /// Devices. Enumerating twice therefore scans the children twice and never shares enum
            /// or StateIndex.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<XElement> GetFreshEnumerator()
            {
                return new EagleConverters.DeviceSequence(this.Importer, this.Devices, null, 0, null);
            }
        }
        /// <summary>
        /// Innermost link of the status-text wrapper chain: applies Inner to the last int and
        /// returns the formatted string.
        /// </summary>
        [Serializable]
        internal sealed class ForwardIntFunc1 : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal ForwardIntFunc1(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Final step of the chain; its result is the text given to the status window.
            /// </summary>
            public override string Invoke(int value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Middle link: applies one int and wraps the remaining one-int function in
        /// ForwardIntFunc1.
        /// </summary>
        [Serializable]
        internal sealed class ForwardIntFunc2 : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            [DebuggerNonUserCode]
            internal ForwardIntFunc2(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Arguments are consumed left to right, so this receives the set index before the
            /// total.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(int value)
            {
                return new EagleConverters.ForwardIntFunc1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for the device-set status format. It takes the file name and returns a
        /// wrapper that expects the set index and then the set count.
        /// </summary>
        [Serializable]
        internal sealed class ForwardIntFunc3 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            [DebuggerNonUserCode]
            internal ForwardIntFunc3(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Passes the file name to Inner and wraps the result so the two int arguments follow.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value)
            {
                return new EagleConverters.ForwardIntFunc2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Fold step over the device sets of one file. The accumulator is (device lines written so
        /// far in this file, index of this set, package names referenced so far). For each set it
        /// reads the name, prefix and description, folds DeviceFolder over the filtered devices,
        /// updates the status window and writes all of the set's lines at once.
        /// </summary>
        [Serializable]
        internal sealed class DeviceSetFolder : OptimizedClosures.FSharpFunc<Tuple<int, int, FSharpList<string>>, XElement, Tuple<int, int, FSharpList<string>>>
        {
            /// <summary>
            /// Importer used for child lookup, attribute names, text preparation and the status
            /// window.
            /// </summary>
            public CEagleImporter Importer;

            /// <summary>
            /// Writer that receives the set's device lines in a single Write per set.
            /// </summary>
            public StreamWriter file_devices;

            /// <summary>
            /// File index passed on to DeviceFolder for footprint IDs.
            /// </summary>
            public int files_count;

            /// <summary>
            /// Packages element passed on so devices can look up their package.
            /// </summary>
            public XElement PackagesSection;

            /// <summary>
            /// Total shown in the status text, computed once per file by LibraryFileProcessor.
            /// </summary>
            public int DeviceSetsNum;

            /// <summary>
            /// Second item of GetFileDirAndName's result for the file, used only in the status
            /// text.
            /// </summary>
            public string InputFile;

            [DebuggerNonUserCode]
            internal DeviceSetFolder(CEagleImporter importer, StreamWriter file_devices, int files_count, XElement PackagesSection, int DeviceSetsNum, string InputFile)
            {
                this.Importer = importer;
                this.file_devices = file_devices;
                this.files_count = files_count;
                this.PackagesSection = PackagesSection;
                this.DeviceSetsNum = DeviceSetsNum;
                this.InputFile = InputFile;
            }
            /// <summary>
            /// The first accumulator value goes into the device fold and returns increased by the
            /// number of lines written, so it counts device lines across all sets of the file.
            /// </summary>
            public override Tuple<int, int, FSharpList<string>> Invoke(Tuple<int, int, FSharpList<string>> tupledArg, XElement device_set)
            {
                int devicesNum = tupledArg.Item1;
                int setIndex = tupledArg.Item2;
                FSharpList<string> packageRefs = tupledArg.Item3;
                // The name attribute has no fallback. If it is missing, Attribute returns null and
                // reading Value throws out of the fold.
                string setName = device_set.Attribute(this.Importer.xns("name")).Value.ToString();
                string designator;
                // A missing prefix makes Value throw on null, and the catch turns that into the
                // designator U.
                try
                {
                    designator = device_set.Attribute(this.Importer.xns("prefix")).Value.ToString();
                }
                catch (Exception)
                {
                    designator = "U";
                }
                // The devices child is read without a catch; what happens when it is missing
                // depends on GetChldNode.
                XElement devicesNode = this.Importer.GetChldNode("devices", device_set);
                string setDescr;
                // A set without a readable description child gets an empty description, not an
                // error.
                try
                {
                    setDescr = this.Importer.GetChldNode("description", device_set).Value.ToString();
                }
                catch (Exception)
                {
                    setDescr = "";
                }
                // Counts every child of devices, including those DeviceSequence later skips.
                // DeviceFolder uses this count only to decide whether the set name alone names the
                // device.
                int devicesCount = SeqModule.Length<XElement>(devicesNode.Elements());
                // Set description and set name are prepared once here and reused for every device
                // of the set.
                string item_desc = this.Importer.PrepareDescriptionItem(setDescr);
                string item_name = this.Importer.PrepareDescriptionItem(setName);
                // Argument order matters: the raw setName goes in as DevicesSetName for IDs, while
                // the prepared item_desc and item_name fill the template markers.
                FSharpFunc<Tuple<string, int, FSharpList<string>>, FSharpFunc<XElement, Tuple<string, int, FSharpList<string>>>> convertOneDevice = new EagleConverters.DeviceFolder(this.Importer, this.files_count, this.PackagesSection, setName, designator, devicesCount, item_desc, item_name);
                // ToList runs DeviceSequence to the end now, so the filter is applied and its
                // enumerator disposed before any device is converted.
                FSharpList<XElement> devices = SeqModule.ToList<XElement>(new EagleConverters.DeviceSequence(this.Importer, devicesNode, null, 0, null));
                // The fold starts with an empty text buffer for this set but carries the count and
                // package list from earlier sets, so both keep growing across the file.
                Tuple<string, int, FSharpList<string>> folded = ListModule.Fold<XElement, Tuple<string, int, FSharpList<string>>>(convertOneDevice, new Tuple<string, int, FSharpList<string>>("", devicesNum, packageRefs), devices);
                FSharpList<string> newPackageRefs = folded.Item3;
                string devicesLines = folded.Item1;
                int newDevicesNum = folded.Item2;
                // Status is updated after the set's devices are converted and before its lines are
                // written.
                CMWnd staticStatus = this.Importer.m_staticStatus;
                FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> statusFormat = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("File: %s, deviceset %d of %d"));
                // setIndex is 0-based, so the first set reports "deviceset 0 of N". N counts every child
                // of devicesets.
                staticStatus.MSetWindowText(FSharpFunc<string, int>.InvokeFast<int, string>(new EagleConverters.ForwardIntFunc3(statusFormat), this.InputFile, setIndex, this.DeviceSetsNum));
                // Lines are written only after the whole set is converted, so if any device in the
                // set throws, none of that set's lines reach the file.
                this.file_devices.Write(devicesLines);
                // setIndex + 1 becomes the next set's index, so the fold's second value ends equal
                // to the number of sets.
                return new Tuple<int, int, FSharpList<string>>(newDevicesNum, setIndex + 1, newPackageRefs);
            }
        }
        /// <summary>
        /// Predicate that finds the layers entry whose name attribute equals eagle_layer with an
        /// ordinal, case-sensitive comparison. A layer element without a name attribute makes Value
        /// throw on null.
        /// </summary>
        [Serializable]
        internal sealed class LayerNameMatcher : FSharpFunc<XElement, bool>
        {
            public CEagleImporter Importer;

            /// <summary>
            /// Layer name taken from the left side of one LAYER_MAP entry.
            /// </summary>
            public string eagle_layer;

            [DebuggerNonUserCode]
            internal LayerNameMatcher(CEagleImporter importer, string eagle_layer)
            {
                this.Importer = importer;
                this.eagle_layer = eagle_layer;
            }
            /// <summary>
            /// Called by SeqModule.Find for each child of the layers section until one matches.
            /// </summary>
            public override bool Invoke(XElement layer)
            {
                return string.Equals(layer.Attribute(this.Importer.xns("name")).Value.ToString(), this.eagle_layer);
            }
        }
        /// <summary>
        /// Parses one LAYER_MAP entry of the form source:destination into (source layer number,
        /// destination text). It resolves the source name to its number through this file's layers
        /// section.
        /// </summary>
        [Serializable]
        internal sealed class LayerMapParser : FSharpFunc<string, Tuple<int, string>>
        {
            public CEagleImporter Importer;

            /// <summary>
            /// Layers element of the current file; the same layer name may carry a different number
            /// in another file.
            /// </summary>
            public XElement LayersSection;

            [DebuggerNonUserCode]
            internal LayerMapParser(CEagleImporter importer, XElement LayersSection)
            {
                this.Importer = importer;
                this.LayersSection = LayersSection;
            }
            /// <summary>
            /// Example: entry Top:copper with a layer named Top whose number is 1 gives (1,
            /// copper).
            /// </summary>
            public override Tuple<int, string> Invoke(string layer_map)
            {
                // Both groups are greedy and need at least one character, so the split happens at
                // the last colon. Top:1 gives (Top, 1), a:b:c gives (a:b, c), and :1 or Top: do
                // not match.
                Match match = Regex.Match(layer_map, "(.+):(.+)");
                Tuple<string, string> tuple;
                if (match.Success)
                {
                    tuple = new Tuple<string, string>(match.Groups[1].ToString(), match.Groups[2].ToString());
                }
                else
                {
                    // Operators.Failure builds a plain Exception with this message. Nothing in
                    // these converters catches it, so one malformed entry ends processing of the
                    // file.
                    throw Operators.Failure("Error parsing layer mapping");
                }
                string dest_layer = tuple.Item2;
                string eagle_layer = tuple.Item1;
                // SeqModule.Find throws KeyNotFoundException when no layer has the name, so every
                // source name in LAYER_MAP must exist in each file's layers section.
                XElement layer = SeqModule.Find<XElement>(new EagleConverters.LayerNameMatcher(this.Importer, eagle_layer), this.LayersSection.Elements());
                // The number attribute is parsed with int.Parse in the current culture, which
                // throws if the text is not an integer.
                int layerNumber = int.Parse(layer.Attribute(this.Importer.xns("number")).Value.ToString());
                return new Tuple<int, string>(layerNumber, dest_layer);
            }
        }
        /// <summary>
        /// Predicate over map entries that is true when the entry's layer number equals
        /// eagle_layer.
        /// </summary>
        [Serializable]
        internal sealed class LayerNumberMatcher : FSharpFunc<Tuple<int, string>, bool>
        {
            public int eagle_layer;

            [DebuggerNonUserCode]
            internal LayerNumberMatcher(int eagle_layer)
            {
                this.eagle_layer = eagle_layer;
            }
            /// <summary>
            /// Compares only the number; the destination text is ignored.
            /// </summary>
            public override bool Invoke(Tuple<int, string> entry)
            {
                return (entry.Item1 == this.eagle_layer);
            }
        }
        /// <summary>
        /// Maps a layer number to its destination text through the first map entry with that
        /// number; with duplicate numbers the earliest entry wins. ListModule.Find throws
        /// KeyNotFoundException for an unmapped number. Through DrawCommandFolder, the shape
        /// converters only run after that number has passed the Exists check.
        /// </summary>
        [Serializable]
        internal sealed class LayerNameLookup : FSharpFunc<int, string>
        {
            /// <summary>
            /// Parsed LAYER_MAP for the current file, in LAYER_MAP order.
            /// </summary>
            public FSharpList<Tuple<int, string>> NumberLayerMap;

            [DebuggerNonUserCode]
            internal LayerNameLookup(FSharpList<Tuple<int, string>> NumberLayerMap)
            {
                this.NumberLayerMap = NumberLayerMap;
            }
            /// <summary>
            /// Returns Item2 of the found entry, the destination layer text.
            /// </summary>
            public override string Invoke(int eagle_layer)
            {
                return ListModule.Find<Tuple<int, string>>(new EagleConverters.LayerNumberMatcher(eagle_layer), this.NumberLayerMap).Item2;
            }
        }
        /// <summary>
        /// Builds the optional layer attribute for a shape. Only the destination equal to
        /// P2P_ATTRIBUTE_LAYER gets one; every other destination gets an empty string.
        /// </summary>
        [Serializable]
        internal sealed class P2PLayerAttr : FSharpFunc<string, string>
        {
            public CEagleImporter Importer;

            [DebuggerNonUserCode]
            internal P2PLayerAttr(CEagleImporter importer)
            {
                this.Importer = importer;
            }
            /// <summary>
            /// Example: if P2P_ATTRIBUTE_LAYER is X and the shape maps to X, the result is
            /// layer="X" with a leading space, which separates it from the preceding attribute in
            /// the format strings.
            /// </summary>
            public override string Invoke(string p2p_layer)
            {
                // Ordinal equality with the configured layer text.
                if (string.Equals(p2p_layer, this.Importer.P2P_ATTRIBUTE_LAYER))
                {
                    return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(" layer=\"%s\"")).Invoke(this.Importer.P2P_ATTRIBUTE_LAYER);
                }
                // Empty result leaves the trailing %s of the shape formats empty.
                return "";
            }
        }
        /// <summary>
        /// Lazy sequence of four doubles read from a rectangle element: x1, y1, x2, y2, each
        /// through GetAttrDoubleNative. Its state handling matches DeviceSequence except that it
        /// yields one value per attribute name with no filtering, and ends when the names run out.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class RectangleCoordSequence : GeneratedSequenceBase<double>
        {
            /// <summary>
            /// Importer whose GetAttrDoubleNative reads each coordinate.
            /// </summary>
            public CEagleImporter Importer;

            /// <summary>
            /// Element whose attributes are read.
            /// </summary>
            public XElement elem;

            /// <summary>
            /// Enumerator over the fixed attribute-name list; null before the first step and after
            /// the end.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<string> @enum;

            /// <summary>
            /// 0 fresh, 1 list enumerator just created, 2 value yielded, 3 done.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateIndex;

            /// <summary>
            /// Last value read; reset to 0.0 at the end.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public double current;

            public RectangleCoordSequence(CEagleImporter importer, XElement elem, IEnumerator<string> @enum, int stateIndex, double current)
            {
                this.Importer = importer;
                this.elem = elem;
                this.@enum = @enum;
                this.StateIndex = stateIndex;
                this.current = current;
            }

            /// <summary>
            /// Each call reads exactly one attribute, so the element is read lazily, one coordinate
            /// per step. RectangleConverter calls ToList, which reads all four at once.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<double> next)
            {
                if (this.StateIndex != 3)
                {
                    if (this.StateIndex != 1)
                    {
                        if (this.StateIndex != 2)
                        {
                            // The names come from an F# list, which yields them in this order;
                            // RectangleConverter indexes the results by position.
                            IEnumerable<string> attrNames = ListModule.OfArray(new[] { "x1", "y1", "x2", "y2" });
                            this.@enum = attrNames.GetEnumerator();
                            this.StateIndex = 1;
                        }
                        // If reading an attribute throws, the state stays at 1 or 2 and the
                        // exception reaches the consumer, which can still call Close.
                        if (this.@enum.MoveNext())
                        {
                            string attrName = this.@enum.Current;
                            this.StateIndex = 2;
                            this.current = this.Importer.GetAttrDoubleNative(attrName, this.elem);
                            return 1;
                        }
                    }
                    // End of the name list: the enumerator is disposed and dropped.
                    this.StateIndex = 3;
                    LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                    this.@enum = null;
                }
                this.current = 0.0;
                return 0;
            }

            /// <summary>
            /// Same cleanup rule as the other sequences: mark finished first, then dispose, then
            /// rethrow any disposal error.
            /// </summary>
            public override void Close()
            {
                Exception closeError = null;
                while (this.StateIndex != 3)
                {
                    try
                    {
                        if (this.StateIndex != 0)
                        {
                            this.StateIndex = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                        }
                        this.StateIndex = 3;
                        this.current = 0.0;
                    }
                    catch (Exception ex)
                    {
                        closeError = ex;
                    }
                }
                if (closeError != null)
                {
                    throw closeError;
                }
            }

            /// <summary>
            /// Reports whether an enumerator may still be open, which is true in states 1 and 2.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.StateIndex)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }
            /// <summary>
            /// Value from the most recent successful step.
            /// </summary>
            [DebuggerNonUserCode]
            public override double LastGenerated
            {
                get { return this.current; }
            }
            /// <summary>
            /// New instance in state 0 over the same element, so each enumeration rereads the
            /// attributes.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<double> GetFreshEnumerator()
            {
                return new EagleConverters.RectangleCoordSequence(this.Importer, this.elem, null, 0, 0.0);
            }
        }
        /// <summary>
        /// Innermost link of the rectangle format chain: applies the final string, the layer
        /// attribute.
        /// </summary>
        [Serializable]
        internal sealed class RectangleFormat1 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal RectangleFormat1(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Its result is the complete moveto/rectto text.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies one double and leaves the string argument for RectangleFormat1.
        /// </summary>
        [Serializable]
        internal sealed class RectangleFormat2 : FSharpFunc<double, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal RectangleFormat2(FSharpFunc<double, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Wraps the partial result so the remaining argument is applied through a typed link.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(double value)
            {
                return new EagleConverters.RectangleFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies one of the two middle doubles and hands back RectangleFormat2.
        /// </summary>
        [Serializable]
        internal sealed class RectangleFormat3 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal RectangleFormat3(FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Each link creates a new wrapper, so nothing is shared between rectangles.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<string, string>> Invoke(double value)
            {
                return new EagleConverters.RectangleFormat2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Consumes one double, leaving two doubles and the string.
        /// </summary>
        [Serializable]
        internal sealed class RectangleFormat4 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal RectangleFormat4(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Arguments stay in format-string order: x, y, x, y, width, then the layer attribute.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> Invoke(double value)
            {
                return new EagleConverters.RectangleFormat3(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Second link from the outside; it takes the first y coordinate.
        /// </summary>
        [Serializable]
        internal sealed class RectangleFormat5 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal RectangleFormat5(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns RectangleFormat4 for the remaining values.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> Invoke(double value)
            {
                return new EagleConverters.RectangleFormat4(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for the six-argument rectangle format: five doubles then one string.
        /// InvokeFast applies the five doubles through it, leaving a function of the layer
        /// attribute.
        /// </summary>
        [Serializable]
        internal sealed class RectangleFormat6 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>> Inner;

            [DebuggerNonUserCode]
            internal RectangleFormat6(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Receives the start x first.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> Invoke(double value)
            {
                return new EagleConverters.RectangleFormat5(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Converts a rectangle element into moveto plus rectto text and returns NoPoint as its
        /// anchor. The layer number is mapped to its destination and used both for the optional
        /// layer attribute and for width adjustment.
        /// </summary>
        [Serializable]
        internal sealed class RectangleConverter : FSharpFunc<XElement, Tuple<string, Point>>
        {
            public CEagleImporter Importer;

            /// <summary>
            /// Layer number of the first LAYER_MAP entry, passed to GetAttrInt as its second
            /// argument.
            /// </summary>
            public int SomeAllowedLayer;

            /// <summary>
            /// LayerNameLookup for the file; it throws for numbers missing from the map.
            /// </summary>
            public FSharpFunc<int, string> GetPad2PadLayer;

            /// <summary>
            /// P2PLayerAttr; returns the layer attribute or an empty string.
            /// </summary>
            public FSharpFunc<string, string> MakeLayerAttr;

            [DebuggerNonUserCode]
            internal RectangleConverter(CEagleImporter importer, int SomeAllowedLayer, FSharpFunc<int, string> GetPad2PadLayer, FSharpFunc<string, string> MakeLayerAttr)
            {
                this.Importer = importer;
                this.SomeAllowedLayer = SomeAllowedLayer;
                this.GetPad2PadLayer = GetPad2PadLayer;
                this.MakeLayerAttr = MakeLayerAttr;
            }
            /// <summary>
            /// Returns the drawing text and NoPoint, so rectangles never set the designator anchor
            /// in DrawCommandFolder.
            /// </summary>
            public override Tuple<string, Point> Invoke(XElement elem)
            {
                // The layer number is not checked again here. Called directly with an unmapped
                // layer, LayerNameLookup throws.
                string p2p_layer = this.GetPad2PadLayer.Invoke(this.Importer.GetAttrInt("layer", this.SomeAllowedLayer, elem));
                string layerAttr = this.MakeLayerAttr.Invoke(p2p_layer);
                // ToList reads all four coordinates now; a failure on any of them ends the
                // conversion.
                FSharpList<double> coords = SeqModule.ToList<double>(new EagleConverters.RectangleCoordSequence(this.Importer, elem, null, 0, 0.0));
                // The indices follow RectangleCoordSequence's order x1, y1, x2, y2, which differs from
                // the order used for wires.
                Tuple<double, double, double, double, double> tuple = new Tuple<double, double, double, double, double>(coords[0], -coords[1], coords[2], -coords[3], this.Importer.AdjustLineWidth(0.0, p2p_layer));
                // Coordinates print with three decimals and width with two. Y values arrive
                // negated and the width is AdjustLineWidth(0.0, layer), so a rectangle has no
                // width input of its own. Example: x1=1, y1=2, x2=3, y2=4 gives moveto x=1.000
                // y=-2.000 and rectto x=3.000 y=-4.000.
                FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>> format = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<double, double, double, double, double, string>>("<moveto x=\"%.3f\" y=\"%.3f\"/><rectto x=\"%.3f\" y=\"%.3f\" width=\"%.2f\"%s/>"));
                // The first five values go in through the wrapper chain; the returned function
                // still expects the layer attribute.
                FSharpFunc<string, string> last = FSharpFunc<double, double>.InvokeFast<double, double, double, FSharpFunc<string, string>>(new EagleConverters.RectangleFormat6(format), tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, tuple.Item5);
                // The layer attribute is applied last, completing the string.
                return new Tuple<string, Point>(last.Invoke(layerAttr), this.Importer.NoPoint);
            }
        }
        /// <summary>
        /// Lazy sequence of four doubles from a circle element: x, y, radius, width, in that order.
        /// It is the same resumable state machine as the other coordinate sequences, one attribute
        /// per step.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class CircleCoordSequence : GeneratedSequenceBase<double>
        {
            /// <summary>
            /// Importer that reads each attribute as a double.
            /// </summary>
            public CEagleImporter Importer;

            /// <summary>
            /// The circle element being read.
            /// </summary>
            public XElement elem;

            /// <summary>
            /// Enumerator over the four names; live only while values remain.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<string> @enum;

            /// <summary>
            /// 0 fresh, 1 just started, 2 value yielded, 3 finished.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateIndex;

            /// <summary>
            /// Most recent value, or 0.0 when not positioned on one.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public double current;

            public CircleCoordSequence(CEagleImporter importer, XElement elem, IEnumerator<string> @enum, int stateIndex, double current)
            {
                this.Importer = importer;
                this.elem = elem;
                this.@enum = @enum;
                this.StateIndex = stateIndex;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 per attribute read and 0 after the fourth, so CircleConverter always gets
            /// four values in a fixed order.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<double> next)
            {
                if (this.StateIndex != 3)
                {
                    if (this.StateIndex != 1)
                    {
                        if (this.StateIndex != 2)
                        {
                            // Order is x, y, radius, width; CircleConverter relies on these
                            // positions.
                            IEnumerable<string> attrNames = ListModule.OfArray(new[] { "x", "y", "radius", "width" });
                            this.@enum = attrNames.GetEnumerator();
                            this.StateIndex = 1;
                        }
                        if (this.@enum.MoveNext())
                        {
                            string attrName = this.@enum.Current;
                            this.StateIndex = 2;
                            this.current = this.Importer.GetAttrDoubleNative(attrName, this.elem);
                            return 1;
                        }
                    }
                    // After the last name, state 3 makes all later calls return 0 without touching
                    // the element.
                    this.StateIndex = 3;
                    LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                    this.@enum = null;
                }
                this.current = 0.0;
                return 0;
            }

            /// <summary>
            /// Marks the sequence done before disposing, so a throwing Dispose cannot leave it
            /// open, and then rethrows the error.
            /// </summary>
            public override void Close()
            {
                Exception closeError = null;
                while (this.StateIndex != 3)
                {
                    try
                    {
                        if (this.StateIndex != 0)
                        {
                            this.StateIndex = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                        }
                        this.StateIndex = 3;
                        this.current = 0.0;
                    }
                    catch (Exception ex)
                    {
                        closeError = ex;
                    }
                }
                if (closeError != null)
                {
                    throw closeError;
                }
            }

            /// <summary>
            /// True only while an enumerator may be open, in states 1 and 2.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.StateIndex)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }
            /// <summary>
            /// Value from the last step that returned 1.
            /// </summary>
            [DebuggerNonUserCode]
            public override double LastGenerated
            {
                get { return this.current; }
            }
            /// <summary>
            /// Fresh instance over the same element, starting in state 0.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<double> GetFreshEnumerator()
            {
                return new EagleConverters.CircleCoordSequence(this.Importer, this.elem, null, 0, 0.0);
            }
        }
        /// <summary>
        /// Innermost link of the circle format chain: applies the layer attribute string.
        /// </summary>
        [Serializable]
        internal sealed class CircleFormat1 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal CircleFormat1(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns the finished moveto/circle text.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies the width and leaves the layer attribute.
        /// </summary>
        [Serializable]
        internal sealed class CircleFormat2 : FSharpFunc<double, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CircleFormat2(FSharpFunc<double, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Wraps the remaining string function in CircleFormat1.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(double value)
            {
                return new EagleConverters.CircleFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the radius and returns a wrapper for width and layer attribute.
        /// </summary>
        [Serializable]
        internal sealed class CircleFormat3 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal CircleFormat3(FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Each link returns a new object, so nothing is shared between circles.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<string, string>> Invoke(double value)
            {
                return new EagleConverters.CircleFormat2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the centre y and passes on three remaining arguments.
        /// </summary>
        [Serializable]
        internal sealed class CircleFormat4 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal CircleFormat4(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Order stays x, y, radius, width, layer attribute, as in the format string.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> Invoke(double value)
            {
                return new EagleConverters.CircleFormat3(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for the five-argument circle format: four doubles then one string.
        /// </summary>
        [Serializable]
        internal sealed class CircleFormat5 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal CircleFormat5(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Receives the centre x first.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> Invoke(double value)
            {
                return new EagleConverters.CircleFormat4(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Converts a circle element into moveto at the centre plus a circle command, returning
        /// NoPoint as the anchor. The layer number selects the destination, which drives both the
        /// layer attribute and the width adjustment.
        /// </summary>
        [Serializable]
        internal sealed class CircleConverter : FSharpFunc<XElement, Tuple<string, Point>>
        {
            public CEagleImporter Importer;

            /// <summary>
            /// First LAYER_MAP entry's layer number, passed to GetAttrInt.
            /// </summary>
            public int SomeAllowedLayer;

            /// <summary>
            /// Number-to-destination lookup shared with the other shape converters.
            /// </summary>
            public FSharpFunc<int, string> GetPad2PadLayer;

            /// <summary>
            /// Produces the optional layer attribute text.
            /// </summary>
            public FSharpFunc<string, string> MakeLayerAttr;

            [DebuggerNonUserCode]
            internal CircleConverter(CEagleImporter importer, int SomeAllowedLayer, FSharpFunc<int, string> GetPad2PadLayer, FSharpFunc<string, string> MakeLayerAttr)
            {
                this.Importer = importer;
                this.SomeAllowedLayer = SomeAllowedLayer;
                this.GetPad2PadLayer = GetPad2PadLayer;
                this.MakeLayerAttr = MakeLayerAttr;
            }
            /// <summary>
            /// Circles, like rectangles and wires, never set the designator anchor.
            /// </summary>
            public override Tuple<string, Point> Invoke(XElement elem)
            {
                // Layer mapping runs before the coordinates are read, so an unmapped layer fails
                // before any attribute parsing.
                string p2p_layer = this.GetPad2PadLayer.Invoke(this.Importer.GetAttrInt("layer", this.SomeAllowedLayer, elem));
                string layerAttr = this.MakeLayerAttr.Invoke(p2p_layer);
                FSharpList<double> coords = SeqModule.ToList<double>(new EagleConverters.CircleCoordSequence(this.Importer, elem, null, 0, 0.0));
                // The centre y is negated as every y in these converters is. The radius passes
                // through unchanged and the width goes through AdjustLineWidth with the
                // destination. Example: x=5, y=2, radius=1.5 gives moveto x=5.000 y=-2.000 and
                // circle r=1.50.
                Tuple<double, double, double, double> tuple = new Tuple<double, double, double, double>(coords[0], -coords[1], coords[2], this.Importer.AdjustLineWidth(coords[3], p2p_layer));
                // Centre coordinates use three decimals; radius and width use two.
                FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> format = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<double, double, double, double, string>>("<moveto x=\"%.3f\" y=\"%.3f\"/><circle r=\"%.2f\" width=\"%.2f\"%s/>"));
                // InvokeFast applies all five arguments at once, and the result is paired with
                // NoPoint.
                return new Tuple<string, Point>(FSharpFunc<double, double>.InvokeFast<double, double, string, string>(new EagleConverters.CircleFormat5(format), tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, layerAttr), this.Importer.NoPoint);
            }
        }
        /// <summary>
        /// Lazy sequence of five doubles read from a curved wire element, one attribute per step
        /// through GetAttrDoubleNative. Its state handling matches the other coordinate sequences.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class WireArcCoordSequence : GeneratedSequenceBase<double>
        {
            /// <summary>
            /// Importer used to read each value.
            /// </summary>
            public CEagleImporter Importer;

            /// <summary>
            /// The wire element being read.
            /// </summary>
            public XElement elem;

            /// <summary>
            /// Name-list enumerator; null outside an active enumeration.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<string> @enum;

            /// <summary>
            /// 0 fresh, 1 started, 2 yielded, 3 finished.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateIndex;

            /// <summary>
            /// Most recently read value.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public double current;

            public WireArcCoordSequence(CEagleImporter importer, XElement elem, IEnumerator<string> @enum, int stateIndex, double current)
            {
                this.Importer = importer;
                this.elem = elem;
                this.@enum = @enum;
                this.StateIndex = stateIndex;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 for each of the five names and 0 afterwards.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<double> next)
            {
                if (this.StateIndex != 3)
                {
                    if (this.StateIndex != 1)
                    {
                        if (this.StateIndex != 2)
                        {
                            // Yields x1, x2, y1, y2. This order is not the one RectangleCoordSequence
                            // uses, and WireArcConverter's indices depend on it.
                            IEnumerable<string> attrNames = ListModule.OfArray(new[] { "x1", "x2", "y1", "y2", "width" });
                            this.@enum = attrNames.GetEnumerator();
                            this.StateIndex = 1;
                        }
                        // Any exception from reading an attribute propagates with the state
                        // unchanged, so Close still disposes the enumerator.
                        if (this.@enum.MoveNext())
                        {
                            string attrName = this.@enum.Current;
                            this.StateIndex = 2;
                            this.current = this.Importer.GetAttrDoubleNative(attrName, this.elem);
                            return 1;
                        }
                    }
                    // After the fifth value the name enumerator is disposed and cleared.
                    this.StateIndex = 3;
                    LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                    this.@enum = null;
                }
                this.current = 0.0;
                return 0;
            }

            /// <summary>
            /// Finishes the sequence, disposing the enumerator if it was created, and rethrows any
            /// disposal error after the state is final.
            /// </summary>
            public override void Close()
            {
                Exception closeError = null;
                while (this.StateIndex != 3)
                {
                    try
                    {
                        if (this.StateIndex != 0)
                        {
                            this.StateIndex = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                        }
                        this.StateIndex = 3;
                        this.current = 0.0;
                    }
                    catch (Exception ex)
                    {
                        closeError = ex;
                    }
                }
                if (closeError != null)
                {
                    throw closeError;
                }
            }

            /// <summary>
            /// Close has work only in states 1 and 2.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.StateIndex)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }
            /// <summary>
            /// Last yielded value.
            /// </summary>
            [DebuggerNonUserCode]
            public override double LastGenerated
            {
                get { return this.current; }
            }
            /// <summary>
            /// Each enumeration starts a new state machine over the same element.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<double> GetFreshEnumerator()
            {
                return new EagleConverters.WireArcCoordSequence(this.Importer, this.elem, null, 0, 0.0);
            }
        }
        /// <summary>
        /// Innermost link of the arc format chain: applies the layer attribute.
        /// </summary>
        [Serializable]
        internal sealed class WireArcFormat1 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal WireArcFormat1(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Produces the complete moveto/arcto text.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies the curve value and leaves the layer attribute.
        /// </summary>
        [Serializable]
        internal sealed class WireArcFormat2 : FSharpFunc<double, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal WireArcFormat2(FSharpFunc<double, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Wraps the remaining one-string function.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(double value)
            {
                return new EagleConverters.WireArcFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the width, leaving curve and layer attribute.
        /// </summary>
        [Serializable]
        internal sealed class WireArcFormat3 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal WireArcFormat3(FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns WireArcFormat2 for the last two arguments.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<string, string>> Invoke(double value)
            {
                return new EagleConverters.WireArcFormat2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the end y.
        /// </summary>
        [Serializable]
        internal sealed class WireArcFormat4 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal WireArcFormat4(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Order stays start x, start y, end x, end y, width, curve, layer attribute.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> Invoke(double value)
            {
                return new EagleConverters.WireArcFormat3(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the end x.
        /// </summary>
        [Serializable]
        internal sealed class WireArcFormat5 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal WireArcFormat5(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns a wrapper that still expects four arguments.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> Invoke(double value)
            {
                return new EagleConverters.WireArcFormat4(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the start y.
        /// </summary>
        [Serializable]
        internal sealed class WireArcFormat6 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>> Inner;

            [DebuggerNonUserCode]
            internal WireArcFormat6(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Wraps the partial result in WireArcFormat5.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> Invoke(double value)
            {
                return new EagleConverters.WireArcFormat5(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for the seven-argument arc format: six doubles then one string.
        /// </summary>
        [Serializable]
        internal sealed class WireArcFormat7 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>>> Inner;

            [DebuggerNonUserCode]
            internal WireArcFormat7(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Receives the start x first.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>> Invoke(double value)
            {
                return new EagleConverters.WireArcFormat6(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Converts a wire with a curve attribute into moveto at the start plus arcto to the end
        /// with width and curve. It returns NoPoint as the anchor and is reached only through
        /// WireConverter.
        /// </summary>
        [Serializable]
        internal sealed class WireArcConverter : FSharpFunc<XElement, Tuple<string, Point>>
        {
            public CEagleImporter Importer;

            /// <summary>
            /// First mapped layer number, passed to GetAttrInt.
            /// </summary>
            public int SomeAllowedLayer;

            /// <summary>
            /// Layer lookup shared with the other converters.
            /// </summary>
            public FSharpFunc<int, string> GetPad2PadLayer;

            /// <summary>
            /// Optional layer attribute builder.
            /// </summary>
            public FSharpFunc<string, string> MakeLayerAttr;

            [DebuggerNonUserCode]
            internal WireArcConverter(CEagleImporter importer, int SomeAllowedLayer, FSharpFunc<int, string> GetPad2PadLayer, FSharpFunc<string, string> MakeLayerAttr)
            {
                this.Importer = importer;
                this.SomeAllowedLayer = SomeAllowedLayer;
                this.GetPad2PadLayer = GetPad2PadLayer;
                this.MakeLayerAttr = MakeLayerAttr;
            }
            /// <summary>
            /// Output carries the curve value unchanged, without negation, after the negated y
            /// coordinates.
            /// </summary>
            public override Tuple<string, Point> Invoke(XElement elem)
            {
                // Layer mapping comes first, so an unmapped layer fails before coordinates are
                // read.
                string p2p_layer = this.GetPad2PadLayer.Invoke(this.Importer.GetAttrInt("layer", this.SomeAllowedLayer, elem));
                string layerAttr = this.MakeLayerAttr.Invoke(p2p_layer);
                // ToList reads all five values before any formatting.
                FSharpList<double> coords = SeqModule.ToList<double>(new EagleConverters.WireArcCoordSequence(this.Importer, elem, null, 0, 0.0));
                // WireArcCoordSequence yields x1, x2, y1, y2, so indices 0 and 1 are the X values and
                // 2 and 3 are the Y values. The format below is fed startX, startY, endX, endY to
                // put each pair back together.
                Tuple<double, double, double, double, double> tuple = new Tuple<double, double, double, double, double>(coords[0], coords[1], -coords[2], -coords[3], this.Importer.AdjustLineWidth(coords[4], p2p_layer));
                double startX = tuple.Item1;
                double endX = tuple.Item2;
                double startY = tuple.Item3;
                double endY = tuple.Item4;
                double width = tuple.Item5;
                // curve is read with GetAttrDouble, not with GetAttrDoubleNative like the
                // coordinates, and is printed as read.
                double curve = this.Importer.GetAttrDouble("curve", elem);
                // Coordinates use three decimals; width and curve use two.
                FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>>> format = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>>>, Unit, string, string, Tuple<double, double, double, double, double, double, string>>("<moveto x=\"%.3f\" y=\"%.3f\"/><arcto x=\"%.3f\" y=\"%.3f\" width=\"%.2f\" curve=\"%.2f\"%s/>"));
                // The first InvokeFast applies five values through the wrapper chain. The second
                // supplies curve and the layer attribute. Example: x1=1, x2=3, y1=2, y2=4,
                // curve=90 gives moveto x=1.000 y=-2.000 and arcto x=3.000 y=-4.000 curve=90.00.
                FSharpFunc<double, FSharpFunc<string, string>> last = FSharpFunc<double, double>.InvokeFast<double, double, double, FSharpFunc<double, FSharpFunc<string, string>>>(new EagleConverters.WireArcFormat7(format), startX, startY, endX, endY, width);
                return new Tuple<string, Point>(FSharpFunc<double, string>.InvokeFast<string>(last, curve, layerAttr), this.Importer.NoPoint);
            }
        }
        /// <summary>
        /// Lazy sequence of the five doubles of a straight wire, read one attribute per step. Its
        /// state handling is the same as WireArcCoordSequence.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class WireCoordSequence : GeneratedSequenceBase<double>
        {
            /// <summary>
            /// Importer reading each attribute.
            /// </summary>
            public CEagleImporter Importer;

            /// <summary>
            /// The wire element.
            /// </summary>
            public XElement elem;

            /// <summary>
            /// Enumerator over the attribute names.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<string> @enum;

            /// <summary>
            /// 0 fresh, 1 started, 2 yielded, 3 finished.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateIndex;

            /// <summary>
            /// Value from the last step.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public double current;

            public WireCoordSequence(CEagleImporter importer, XElement elem, IEnumerator<string> @enum, int stateIndex, double current)
            {
                this.Importer = importer;
                this.elem = elem;
                this.@enum = @enum;
                this.StateIndex = stateIndex;
                this.current = current;
            }

            /// <summary>
            /// Yields five values and then 0 on every later call.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<double> next)
            {
                if (this.StateIndex != 3)
                {
                    if (this.StateIndex != 1)
                    {
                        if (this.StateIndex != 2)
                        {
                            // Uses the same x1, x2, y1, y2 order as WireArcCoordSequence, because
                            // WireConverter indexes it the same way.
                            IEnumerable<string> attrNames = ListModule.OfArray(new[] { "x1", "x2", "y1", "y2", "width" });
                            this.@enum = attrNames.GetEnumerator();
                            this.StateIndex = 1;
                        }
                        // One attribute per call; reading the width is the fifth step.
                        if (this.@enum.MoveNext())
                        {
                            string attrName = this.@enum.Current;
                            this.StateIndex = 2;
                            this.current = this.Importer.GetAttrDoubleNative(attrName, this.elem);
                            return 1;
                        }
                    }
                    // Disposes and clears the name enumerator at the end.
                    this.StateIndex = 3;
                    LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                    this.@enum = null;
                }
                this.current = 0.0;
                return 0;
            }

            /// <summary>
            /// Same cleanup as the other sequences: state 3 first, dispose if started, rethrow
            /// afterwards.
            /// </summary>
            public override void Close()
            {
                Exception closeError = null;
                while (this.StateIndex != 3)
                {
                    try
                    {
                        if (this.StateIndex != 0)
                        {
                            this.StateIndex = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                        }
                        this.StateIndex = 3;
                        this.current = 0.0;
                    }
                    catch (Exception ex)
                    {
                        closeError = ex;
                    }
                }
                if (closeError != null)
                {
                    throw closeError;
                }
            }

            /// <summary>
            /// True while an enumerator may be open.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.StateIndex)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }
            /// <summary>
            /// Last value yielded.
            /// </summary>
            [DebuggerNonUserCode]
            public override double LastGenerated
            {
                get { return this.current; }
            }
            /// <summary>
            /// Fresh instance starting over on the same element.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<double> GetFreshEnumerator()
            {
                return new EagleConverters.WireCoordSequence(this.Importer, this.elem, null, 0, 0.0);
            }
        }
        /// <summary>
        /// Innermost link of the straight-wire format chain: applies the layer attribute.
        /// </summary>
        [Serializable]
        internal sealed class WireFormat1 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal WireFormat1(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns the complete moveto/lineto text.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies the width.
        /// </summary>
        [Serializable]
        internal sealed class WireFormat2 : FSharpFunc<double, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal WireFormat2(FSharpFunc<double, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Wraps what remains in WireFormat1.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(double value)
            {
                return new EagleConverters.WireFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the end y.
        /// </summary>
        [Serializable]
        internal sealed class WireFormat3 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal WireFormat3(FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns WireFormat2 for width and layer attribute.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<string, string>> Invoke(double value)
            {
                return new EagleConverters.WireFormat2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the end x.
        /// </summary>
        [Serializable]
        internal sealed class WireFormat4 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal WireFormat4(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Arguments follow the format string order.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>> Invoke(double value)
            {
                return new EagleConverters.WireFormat3(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the start y.
        /// </summary>
        [Serializable]
        internal sealed class WireFormat5 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal WireFormat5(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Passes on a wrapper expecting four more arguments.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>> Invoke(double value)
            {
                return new EagleConverters.WireFormat4(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for the six-argument straight-wire format: five doubles then one string.
        /// </summary>
        [Serializable]
        internal sealed class WireFormat6 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>> Inner;

            [DebuggerNonUserCode]
            internal WireFormat6(FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Receives the start x first.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>> Invoke(double value)
            {
                return new EagleConverters.WireFormat5(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Entry point for every WIRE element. It checks for a curve attribute, draws a straight
        /// segment itself when there is none, and otherwise hands the element to ConvertWireArc
        /// unchanged.
        /// </summary>
        [Serializable]
        internal sealed class WireConverter : FSharpFunc<XElement, Tuple<string, Point>>
        {
            public CEagleImporter Importer;

            /// <summary>
            /// First mapped layer number, passed to GetAttrInt.
            /// </summary>
            public int SomeAllowedLayer;

            /// <summary>
            /// Layer lookup used for the straight case.
            /// </summary>
            public FSharpFunc<int, string> GetPad2PadLayer;

            /// <summary>
            /// Layer attribute builder used for the straight case.
            /// </summary>
            public FSharpFunc<string, string> MakeLayerAttr;

            /// <summary>
            /// WireArcConverter that handles curved wires.
            /// </summary>
            public FSharpFunc<XElement, Tuple<string, Point>> ConvertWireArc;

            [DebuggerNonUserCode]
            internal WireConverter(CEagleImporter importer, int SomeAllowedLayer, FSharpFunc<int, string> GetPad2PadLayer, FSharpFunc<string, string> MakeLayerAttr, FSharpFunc<XElement, Tuple<string, Point>> ConvertWireArc)
            {
                this.Importer = importer;
                this.SomeAllowedLayer = SomeAllowedLayer;
                this.GetPad2PadLayer = GetPad2PadLayer;
                this.MakeLayerAttr = MakeLayerAttr;
                this.ConvertWireArc = ConvertWireArc;
            }
            /// <summary>
            /// Returns NoPoint in both branches, since the arc converter does too.
            /// </summary>
            public override Tuple<string, Point> Invoke(XElement elem)
            {
                string curve;
                // A missing curve attribute makes Value throw on null, and the catch maps that to
                // an empty string. Only that case, or an empty attribute, is drawn as a straight
                // segment.
                try
                {
                    curve = elem.Attribute(this.Importer.xns("curve")).Value.ToString();
                }
                catch (Exception)
                {
                    curve = "";
                }
                // Any non-empty curve text, including 0, goes to the arc converter; its value is
                // not inspected here.
                if (string.Equals(curve, ""))
                {
                    // Layer mapping for the straight case; an unmapped number throws from the
                    // lookup.
                    string p2p_layer = this.GetPad2PadLayer.Invoke(this.Importer.GetAttrInt("layer", this.SomeAllowedLayer, elem));
                    string layerAttr = this.MakeLayerAttr.Invoke(p2p_layer);
                    // Reads x1, x2, y1, y2 and width in that order, the same layout the arc branch
                    // uses.
                    FSharpList<double> coords = SeqModule.ToList<double>(new EagleConverters.WireCoordSequence(this.Importer, elem, null, 0, 0.0));
                    Tuple<double, double, double, double, double> tuple = new Tuple<double, double, double, double, double>(coords[0], coords[1], -coords[2], -coords[3], this.Importer.AdjustLineWidth(coords[4], p2p_layer));
                    double startX = tuple.Item1;
                    double endX = tuple.Item2;
                    double startY = tuple.Item3;
                    double endY = tuple.Item4;
                    double width = tuple.Item5;
                    // Example: x1=1, x2=3, y1=2, y2=4 gives moveto x=1.000 y=-2.000 and lineto
                    // x=3.000 y=-4.000, followed by the adjusted width with two decimals.
                    FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>> format = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<double, double, double, double, double, string>>("<moveto x=\"%.3f\" y=\"%.3f\"/><lineto x=\"%.3f\" y=\"%.3f\" width=\"%.2f\"%s/>"));
                    // Five doubles are applied through the chain; the layer attribute follows on
                    // the next line.
                    FSharpFunc<string, string> last = FSharpFunc<double, double>.InvokeFast<double, double, double, FSharpFunc<string, string>>(new EagleConverters.WireFormat6(format), startX, startY, endX, endY, width);
                    return new Tuple<string, Point>(last.Invoke(layerAttr), this.Importer.NoPoint);
                }
                // The arc converter reads the layer and coordinates itself, so nothing from the
                // checks above is passed along.
                return this.ConvertWireArc.Invoke(elem);
            }
        }
        /// <summary>
        /// Predicate over map entries that is true when the entry's number equals Layer.
        /// DrawCommandFolder uses it to decide whether an element's layer is mapped at all.
        /// </summary>
        [Serializable]
        internal sealed class LayerNumberEquals : FSharpFunc<Tuple<int, string>, bool>
        {
            public int Layer;

            [DebuggerNonUserCode]
            internal LayerNumberEquals(int Layer)
            {
                this.Layer = Layer;
            }
            /// <summary>
            /// Only the number is compared; the destination text plays no part.
            /// </summary>
            public override bool Invoke(Tuple<int, string> entry)
            {
                return (entry.Item1 == this.Layer);
            }
        }
        /// <summary>
        /// Fold step over the children of one package. The accumulator is (drawing text, SMD count,
        /// pad count, anchor). Children on mapped layers are dispatched by DrawCommand's result to
        /// the matching converter, and their text is appended. Children on unmapped layers leave
        /// the accumulator untouched.
        /// </summary>
        [Serializable]
        internal sealed class DrawCommandFolder : OptimizedClosures.FSharpFunc<Tuple<string, int, int, Point>, XElement, Tuple<string, int, int, Point>>
        {
            public CEagleImporter Importer;

            /// <summary>
            /// Parsed LAYER_MAP for the file; membership in it decides which children are drawn.
            /// </summary>
            public FSharpList<Tuple<int, string>> NumberLayerMap;

            /// <summary>
            /// First map entry's number, passed to GetAttrInt. Whenever GetAttrInt yields it, the
            /// element passes the layer check.
            /// </summary>
            public int SomeAllowedLayer;

            /// <summary>
            /// RectangleConverter for the file.
            /// </summary>
            public FSharpFunc<XElement, Tuple<string, Point>> ConvertRectangle;

            /// <summary>
            /// CircleConverter for the file.
            /// </summary>
            public FSharpFunc<XElement, Tuple<string, Point>> ConvertCircle;

            /// <summary>
            /// WireConverter, which routes curved wires to the arc converter.
            /// </summary>
            public FSharpFunc<XElement, Tuple<string, Point>> ConvertWire;

            [DebuggerNonUserCode]
            internal DrawCommandFolder(CEagleImporter importer, FSharpList<Tuple<int, string>> NumberLayerMap, int SomeAllowedLayer, FSharpFunc<XElement, Tuple<string, Point>> ConvertRectangle, FSharpFunc<XElement, Tuple<string, Point>> ConvertCircle, FSharpFunc<XElement, Tuple<string, Point>> ConvertWire)
            {
                this.Importer = importer;
                this.NumberLayerMap = NumberLayerMap;
                this.SomeAllowedLayer = SomeAllowedLayer;
                this.ConvertRectangle = ConvertRectangle;
                this.ConvertCircle = ConvertCircle;
                this.ConvertWire = ConvertWire;
            }
            /// <summary>
            /// The accumulator starts as (empty text, 0, 0, NoPoint) in PackageWriter, and each
            /// call handles exactly one child element.
            /// </summary>
            public override Tuple<string, int, int, Point> Invoke(Tuple<string, int, int, Point> tupledArg, XElement elem)
            {
                string drawText = tupledArg.Item1;
                int smdCount = tupledArg.Item2;
                int padCount = tupledArg.Item3;
                Point anchor = tupledArg.Item4;
                // Returned unchanged for children whose layer is not mapped.
                Tuple<string, int, int, Point> result = new Tuple<string, int, int, Point>(drawText, smdCount, padCount, anchor);
                // XName.ToString gives the bare local name for elements without a namespace and
                // {namespace}local otherwise; that text is what DrawCommand receives.
                string elemName = elem.Name.ToString();
                // Elements are filtered by layer before their kind is looked at. A child on an
                // unmapped layer is skipped even if DrawCommand would not recognise it, and an
                // unrecognised kind only throws on a mapped layer.
                int eagle_layer = this.Importer.GetAttrInt("layer", this.SomeAllowedLayer, elem);
                // Layer membership is tested by number only.
                if (ListModule.Exists<Tuple<int, string>>(new EagleConverters.LayerNumberEquals(eagle_layer), this.NumberLayerMap))
                {
                    Tuple<Tuple<string, Point>, int, int> converted;
                    string key = elemName;
                    // The switch is on the result of DrawCommand(key), not on the raw element name.
                    // Anything it does not list throws, and the message carries the raw element
                    // name from key.
                    switch (this.Importer.DrawCommand(key))
                    {
                        // Each case returns (converted text and anchor, SMD increment, pad
                        // increment). Only SMD and PAD change the counts that PackageWriter uses
                        // to choose SMT or PTH.
                        case "SMD":
                            converted = new Tuple<Tuple<string, Point>, int, int>(this.Importer.ConvertSmd(elem), 1, 0);
                            break;
                        // Wires go through WireConverter, so the curve check happens for every
                        // wire.
                        case "WIRE":
                            converted = new Tuple<Tuple<string, Point>, int, int>(this.ConvertWire.Invoke(elem), 0, 0);
                            break;
                        // Pads add one to the pad count; their text and anchor come from
                        // Importer.ConvertPad.
                        case "PAD":
                            converted = new Tuple<Tuple<string, Point>, int, int>(this.Importer.ConvertPad(elem), 0, 1);
                            break;
                        // Text elements are converted by Importer.ConvertText and do not affect
                        // the counts.
                        case "TEXT":
                            converted = new Tuple<Tuple<string, Point>, int, int>(this.Importer.ConvertText(elem), 0, 0);
                            break;
                        // Circle and rectangle converters always return NoPoint, so they never
                        // supply the anchor.
                        case "CIRCLE":
                            converted = new Tuple<Tuple<string, Point>, int, int>(this.ConvertCircle.Invoke(elem), 0, 0);
                            break;
                        case "RECTANGLE":
                            converted = new Tuple<Tuple<string, Point>, int, int>(this.ConvertRectangle.Invoke(elem), 0, 0);
                            break;
                        // Holes are converted by Importer.ConvertHole and do not affect the
                        // counts.
                        case "HOLE":
                            converted = new Tuple<Tuple<string, Point>, int, int>(this.Importer.ConvertHole(elem), 0, 0);
                            break;
                        // DESCRIPTION and POLYGON are accepted but produce no text and no anchor,
                        // so they leave the accumulator as it was.
                        case "DESCRIPTION":
                            converted = new Tuple<Tuple<string, Point>, int, int>(new Tuple<string, Point>("", this.Importer.NoPoint), 0, 0);
                            break;
                        case "POLYGON":
                            converted = new Tuple<Tuple<string, Point>, int, int>(new Tuple<string, Point>("", this.Importer.NoPoint), 0, 0);
                            break;
                        // Any other kind aborts the package, and the exception propagates out of
                        // the file's fold.
                        default:
                            throw new Exception(ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Unknown draw command %s")).Invoke(key));
                    }
                    string elemText = converted.Item1.Item1;
                    int smdAdded = converted.Item2;
                    int padAdded = converted.Item3;
                    Point elemAnchor = converted.Item1.Item2;
                    string newText;
                    // Empty output is not appended, so skipped kinds add no blank lines. Every
                    // non-empty result gets its own newline.
                    if (string.Equals(elemText, ""))
                    {
                        newText = drawText;
                    }
                    else
                    {
                        newText = drawText + elemText + "\n";
                    }
                    Point newAnchor;
                    // The first element that returns an initialized point fixes the anchor for the
                    // whole package, and later anchors are ignored. Only ConvertSmd, ConvertPad,
                    // ConvertText and ConvertHole can supply one, since the shape converters here
                    // always return NoPoint.
                    if (anchor.InitializedFlag)
                    {
                        newAnchor = anchor;
                    }
                    else
                    {
                        newAnchor = elemAnchor;
                    }
                    // Counts grow by the per-kind increments, so a package with two SMDs and one
                    // pad ends with (2, 1).
                    return new Tuple<string, int, int, Point>(newText, smdCount + smdAdded, padCount + padAdded, newAnchor);
                }
                return result;
            }
        }
        /// <summary>
        /// Innermost link of the designator format: applies the y value.
        /// </summary>
        [Serializable]
        internal sealed class DesignatorFormat1 : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal DesignatorFormat1(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns the finished designator element text.
            /// </summary>
            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Outer wrapper for the two-double designator format; InvokeFast passes x then y.
        /// </summary>
        [Serializable]
        internal sealed class DesignatorFormat2 : FSharpFunc<double, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal DesignatorFormat2(FSharpFunc<double, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies x and wraps the y step.
            /// </summary>
            public override FSharpFunc<double, string> Invoke(double value)
            {
                return new EagleConverters.DesignatorFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Innermost link of the footprint status format: applies the package total.
        /// </summary>
        [Serializable]
        internal sealed class FootprintStatusFormat1 : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal FootprintStatusFormat1(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Result is the status text.
            /// </summary>
            public override string Invoke(int value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies the footprint index and leaves the total.
        /// </summary>
        [Serializable]
        internal sealed class FootprintStatusFormat2 : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            [DebuggerNonUserCode]
            internal FootprintStatusFormat2(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Wraps the remaining int function.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(int value)
            {
                return new EagleConverters.FootprintStatusFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for the footprint status format: file name, then footprint index, then
        /// package count.
        /// </summary>
        [Serializable]
        internal sealed class FootprintStatusFormat3 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            [DebuggerNonUserCode]
            internal FootprintStatusFormat3(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the file name first.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value)
            {
                return new EagleConverters.FootprintStatusFormat2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Predicate that compares a package name referenced by some device with a package's name
        /// attribute, using exact ordinal equality.
        /// </summary>
        [Serializable]
        internal sealed class FootprintNameMatcher : FSharpFunc<string, bool>
        {
            public string FootprintName;

            [DebuggerNonUserCode]
            internal FootprintNameMatcher(string FootprintName)
            {
                this.FootprintName = FootprintName;
            }
            /// <summary>
            /// A package whose name differs only in case from a referenced name does not match.
            /// </summary>
            public override bool Invoke(string packageRef)
            {
                return string.Equals(packageRef, this.FootprintName);
            }
        }
        /// <summary>
        /// Innermost link of the three-string device line format: applies the package attribute
        /// value.
        /// </summary>
        [Serializable]
        internal sealed class StringFormat1 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFormat1(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns the completed device line.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies the description and leaves the package value.
        /// </summary>
        [Serializable]
        internal sealed class StringFormat2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal StringFormat2(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Wraps the last one-string step.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                return new EagleConverters.StringFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for the package-only device line; InvokeFast passes the footprint ID,
        /// description and footprint ID again.
        /// </summary>
        [Serializable]
        internal sealed class StringFormat3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal StringFormat3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the element name, the footprint ID.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                return new EagleConverters.StringFormat2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Fold step over the packages of one file. For each package it folds DrawCommandFolder
        /// over the children and writes a footprint block with its SMT or PTH type and optional
        /// designator. When no device referenced the package, it also writes a device line for it.
        /// The fold value is the number of packages processed.
        /// </summary>
        [Serializable]
        internal sealed class PackageWriter : OptimizedClosures.FSharpFunc<int, XElement, int>
        {
            public CEagleImporter Importer;

            /// <summary>
            /// Device writer, used here only for package-only device lines.
            /// </summary>
            public StreamWriter file_devices;

            /// <summary>
            /// Footprint writer; one block is written per package.
            /// </summary>
            public StreamWriter file_packages;

            /// <summary>
            /// File index for MakeFootprintID, the same value DeviceFolder uses.
            /// </summary>
            public int files_count;

            /// <summary>
            /// Package count shown as the total in the status text.
            /// </summary>
            public int NumPackages;

            /// <summary>
            /// File name used in the status text.
            /// </summary>
            public string InputFile;

            /// <summary>
            /// DrawCommandFolder built for this file.
            /// </summary>
            public FSharpFunc<Tuple<string, int, int, Point>, FSharpFunc<XElement, Tuple<string, int, int, Point>>> ConvertOneEagleItem;

            /// <summary>
            /// Package names referenced by devices in this file, collected by the device-set fold
            /// before any package is written.
            /// </summary>
            public FSharpList<string> PackageRefs;

            [DebuggerNonUserCode]
            internal PackageWriter(CEagleImporter importer, StreamWriter file_devices, StreamWriter file_packages, int files_count, int NumPackages, string InputFile, FSharpFunc<Tuple<string, int, int, Point>, FSharpFunc<XElement, Tuple<string, int, int, Point>>> ConvertOneEagleItem, FSharpList<string> PackageRefs)
            {
                this.Importer = importer;
                this.file_devices = file_devices;
                this.file_packages = file_packages;
                this.files_count = files_count;
                this.NumPackages = NumPackages;
                this.InputFile = InputFile;
                this.ConvertOneEagleItem = ConvertOneEagleItem;
                this.PackageRefs = PackageRefs;
            }
            /// <summary>
            /// num_footprints is both this package's zero-based index and the running count; the
            /// return value is one more.
            /// </summary>
            public override int Invoke(int num_footprints, XElement elem)
            {
                // Direct children only, in document order; the first child with an anchor decides
                // the designator position.
                Tuple<string, int, int, Point> converted = SeqModule.Fold<XElement, Tuple<string, int, int, Point>>(this.ConvertOneEagleItem, new Tuple<string, int, int, Point>("", 0, 0, this.Importer.NoPoint), elem.Elements());
                int smdCount = converted.Item2;
                int padCount = converted.Item3;
                string drawText = converted.Item1;
                Point anchor = converted.Item4;
                // The package name attribute has no fallback; a missing one throws on null.
                string name = elem.Attribute(this.Importer.xns("name")).Value.ToString();
                // Built from the same name and file index as DeviceFolder uses, so device lines
                // and footprint tags agree.
                string fp_id = this.Importer.MakeFootprintID(name, this.files_count);
                string string_designator;
                // A designator is written only when some child gave an initialized anchor. It sits
                // half the text length right of the anchor and one shift below it. For example,
                // anchor (1.00, 3.00) with DesignatorTextLen 2.0 and DesignatorVerticalShift 0.5
                // gives x="2.00" y="2.50".
                if (anchor.InitializedFlag)
                {
                    double designatorX = anchor.CoordX + (this.Importer.DesignatorTextLen / 2.0);
                    double designatorY = anchor.CoordY - this.Importer.DesignatorVerticalShift;
                    FSharpFunc<double, FSharpFunc<double, string>> designatorFormat = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, string>>, Unit, string, string, Tuple<double, double>>("<designator x=\"%.2f\" y=\"%.2f\" />\n"));
                    string_designator = FSharpFunc<double, double>.InvokeFast<string>(new EagleConverters.DesignatorFormat2(designatorFormat), designatorX, designatorY);
                }
                else
                {
                    string_designator = "";
                }
                // The status shows the zero-based index, so the first package reads footprint 0 of
                // N.
                CMWnd staticStatus = this.Importer.m_staticStatus;
                FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> statusFormat = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("File: %s, footprint %d of %d"));
                staticStatus.MSetWindowText(FSharpFunc<string, int>.InvokeFast<int, string>(new EagleConverters.FootprintStatusFormat3(statusFormat), this.InputFile, num_footprints, this.NumPackages));
                string string_smd_or_pth;
                // SMT only when SMDs strictly outnumber pads. Two SMDs and one pad gives SMT, two
                // and two gives PTH, and a package with neither is PTH.
                if (smdCount > padCount)
                {
                    string_smd_or_pth = "SMT";
                }
                else
                {
                    string_smd_or_pth = "PTH";
                }
                // Block layout: the opening tag with smtype, a draw section holding the collected
                // lines, the optional designator, then the closing tag. drawText already ends each
                // element with a newline.
                this.file_packages.Write(string.Concat(new string[]
                {
                    "<",
                    fp_id,
                    " smtype=\"",
                    string_smd_or_pth,
                    "\"",
                    ">\n<draw>\n",
                    drawText,
                    "</draw>\n",
                    string_designator,
                    "</",
                    fp_id
                }) + ">\n");
                // A package that no device referenced still gets a device line. Its description is
                // the name with doubled underscores and spaces collapsed and trimmed, its
                // designator is U, and the footprint ID serves as both the element name and the
                // package value.
                if (!ListModule.Exists<string>(new EagleConverters.FootprintNameMatcher(name), this.PackageRefs))
                {
                    string package_name = this.Importer.TrimStr(this.Importer.UndoubleSpaces(this.Importer.UndoubleUnderscores(name)));
                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> lineFormat = ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("<%s desc=\"%s\" dname=\"U\" package=\"%s\"/>\n"));
                    this.file_devices.Write(FSharpFunc<string, string>.InvokeFast<string, string>(new EagleConverters.StringFormat3(lineFormat), fp_id, package_name, fp_id));
                }
                // Counting happens even when the package drew nothing, so every package element
                // adds one footprint.
                return num_footprints + 1;
            }
        }
        /// <summary>
        /// Fold step over library file names. It converts one file completely, appending its device
        /// lines and footprint blocks to the shared writers, and returns (files processed, total
        /// footprints, total device-set device lines).
        /// </summary>
        [Serializable]
        internal sealed class LibraryFileProcessor : OptimizedClosures.FSharpFunc<Tuple<int, int, int>, string, Tuple<int, int, int>>
        {
            public CEagleImporter Importer;

            /// <summary>
            /// Shared device writer; each file appends to it in turn.
            /// </summary>
            public StreamWriter file_devices;

            /// <summary>
            /// Shared footprint writer.
            /// </summary>
            public StreamWriter file_packages;

            [DebuggerNonUserCode]
            internal LibraryFileProcessor(CEagleImporter importer, StreamWriter file_devices, StreamWriter file_packages)
            {
                this.Importer = importer;
                this.file_devices = file_devices;
                this.file_packages = file_packages;
            }
            /// <summary>
            /// filesCount doubles as this file's zero-based index for footprint IDs, and all three
            /// counts come back updated.
            /// </summary>
            public override Tuple<int, int, int> Invoke(Tuple<int, int, int> tupledArg, string eagle_library_filename)
            {
                int filesCount = tupledArg.Item1;
                int footprintsTotal = tupledArg.Item2;
                int devicesTotal = tupledArg.Item3;
                // DTDs are ignored and no XmlResolver is set, so the reader resolves no external
                // resources. Whitespace-only text nodes are dropped, so Elements() and counts see
                // only real elements.
                XmlReaderSettings readerSettings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Ignore,
                    XmlResolver = null,
                    IgnoreWhitespace = true
                };
                XDocument xdocument;
                // The reader is disposed right after loading; the whole document then stays in
                // memory as an XDocument.
                using (XmlReader reader = XmlReader.Create(eagle_library_filename, readerSettings))
                {
                    xdocument = XDocument.Load(reader);
                }
                // Expected path: drawing holds layers and library, and library holds packages and
                // devicesets. The behaviour for a missing node is up to GetChldNode.
                XElement drawing = this.Importer.GetChldNode("drawing", xdocument.Root);
                XElement layers = this.Importer.GetChldNode("layers", drawing);
                XElement library = this.Importer.GetChldNode("library", drawing);
                XElement packages = this.Importer.GetChldNode("packages", library);
                // Counts every child of packages; used only as the status total.
                int numPackages = SeqModule.Length<XElement>(packages.Elements());
                XElement deviceSets = this.Importer.GetChldNode("devicesets", library);
                int numDeviceSets = SeqModule.Length<XElement>(deviceSets.Elements());
                // Only the second item is used, for the status texts.
                Tuple<string, string> fileDirAndName = this.Importer.GetFileDirAndName(eagle_library_filename);
                string fileName = fileDirAndName.Item2;

                // All converters below are built per file, because the layer numbers and the
                // packages section differ between files.
                FSharpFunc<Tuple<int, int, FSharpList<string>>, FSharpFunc<XElement, Tuple<int, int, FSharpList<string>>>> convertOneDeviceSet = new EagleConverters.DeviceSetFolder(this.Importer, this.file_devices, filesCount, packages, numDeviceSets, fileName);
                FSharpFunc<string, Tuple<int, string>> map_layer = new EagleConverters.LayerMapParser(this.Importer, layers);
                // Every LAYER_MAP entry is resolved against this file's layers, so a name carrying
                // different numbers in two files still maps correctly in each.
                FSharpList<Tuple<int, string>> numberLayerMap = ListModule.Map<string, Tuple<int, string>>(map_layer, this.Importer.LAYER_MAP);
                // LAYER_MAP must have at least one entry, since indexing an empty F# list throws.
                int someAllowedLayer = numberLayerMap[0].Item1;
                // Lookup and attribute builder are shared by all shape converters of this file.
                FSharpFunc<int, string> getPad2PadLayer = new EagleConverters.LayerNameLookup(numberLayerMap);
                FSharpFunc<string, string> makeLayerAttr = new EagleConverters.P2PLayerAttr(this.Importer);
                FSharpFunc<XElement, Tuple<string, Point>> convertRectangle = new EagleConverters.RectangleConverter(this.Importer, someAllowedLayer, getPad2PadLayer, makeLayerAttr);
                FSharpFunc<XElement, Tuple<string, Point>> convertCircle = new EagleConverters.CircleConverter(this.Importer, someAllowedLayer, getPad2PadLayer, makeLayerAttr);
                // convertWireArc holds the WireArcConverter, and convertWire holds the
                // WireConverter that wraps it. Only convertWire is passed to DrawCommandFolder,
                // where it is stored as ConvertWire. So every WIRE element first goes through the
                // curve check, and only elements with a non-empty curve attribute reach the arc
                // converter.
                FSharpFunc<XElement, Tuple<string, Point>> convertWireArc = new EagleConverters.WireArcConverter(this.Importer, someAllowedLayer, getPad2PadLayer, makeLayerAttr);
                FSharpFunc<XElement, Tuple<string, Point>> convertWire = new EagleConverters.WireConverter(this.Importer, someAllowedLayer, getPad2PadLayer, makeLayerAttr, convertWireArc);
                FSharpFunc<Tuple<string, int, int, Point>, FSharpFunc<XElement, Tuple<string, int, int, Point>>> convertOneEagleItem = new EagleConverters.DrawCommandFolder(this.Importer, numberLayerMap, someAllowedLayer, convertRectangle, convertCircle, convertWire);
                // The device sets must be folded before any package is written. The package-name
                // list this fold returns (packageRefs) is what PackageWriter checks to decide whether a
                // package still needs a device line of its own. All device lines for this file
                // therefore land in file_devices before the package-only lines.
                Tuple<int, int, FSharpList<string>> deviceSetsFolded = SeqModule.Fold<XElement, Tuple<int, int, FSharpList<string>>>(convertOneDeviceSet, new Tuple<int, int, FSharpList<string>>(0, 0, FSharpList<string>.Empty), deviceSets.Elements());
                // Names referenced by this file's devices only; the list starts empty for each
                // file.
                FSharpList<string> packageRefs = deviceSetsFolded.Item3;
                // Number of device lines from device sets; package-only lines from PackageWriter
                // are not counted.
                int devicesCount = deviceSetsFolded.Item1;
                // Receives packageRefs only after the device-set fold has finished.
                FSharpFunc<int, FSharpFunc<XElement, int>> packageWriter = new EagleConverters.PackageWriter(this.Importer, this.file_devices, this.file_packages, filesCount, numPackages, fileName, convertOneEagleItem, packageRefs);
                // Starts at zero, so footprintsCount equals the number of package elements.
                int footprintsCount = SeqModule.Fold<XElement, int>(packageWriter, 0, packages.Elements());
                // Each total grows by this file's counts, and the file counter advances for the
                // next file's IDs.
                return new Tuple<int, int, int>(filesCount + 1, footprintsTotal + footprintsCount, devicesTotal + devicesCount);
            }
        }
        /// <summary>
        /// Innermost link of a three-int status format: applies the last int.
        /// </summary>
        [Serializable]
        internal sealed class DoneStatusFormat1 : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal DoneStatusFormat1(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns the formatted text.
            /// </summary>
            public override string Invoke(int value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies the second int and wraps the last step.
        /// </summary>
        [Serializable]
        internal sealed class DoneStatusFormat2 : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> Inner;

            [DebuggerNonUserCode]
            internal DoneStatusFormat2(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns DoneStatusFormat1 for the remaining int.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(int value)
            {
                return new EagleConverters.DoneStatusFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for a three-int format, applying its arguments one at a time in order.
        /// </summary>
        [Serializable]
        internal sealed class DoneStatusFormat3 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            [DebuggerNonUserCode]
            internal DoneStatusFormat3(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the first int.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int value)
            {
                return new EagleConverters.DoneStatusFormat2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Innermost link of a three-string format chain: applies the last string.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStage36 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal CurriedStage36(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns the formatted string.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies the middle string and wraps the last step.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStage37 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStage37(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns CurriedStage36.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                return new EagleConverters.CurriedStage36(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for a three-string format, passing arguments on in order.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStage38 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStage38(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the first string.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                return new EagleConverters.CurriedStage37(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Removes every match of a regular expression from a text. The pattern comes first, so
        /// applying it to one pattern yields a reusable remover.
        /// </summary>
        [Serializable]
        internal sealed class RegexRemover : OptimizedClosures.FSharpFunc<string, string, string>
        {
            [DebuggerNonUserCode]
            internal RegexRemover()
            {
            }
            /// <summary>
            /// expr is a .NET regular expression, not literal text. Example: pattern [0-9]+ on
            /// R12a3 gives Ra. An invalid pattern throws from Regex.Replace.
            /// </summary>
            public override string Invoke(string expr, string text)
            {
                return Regex.Replace(text, expr, "");
            }

            /// <summary>
            /// Holds no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly EagleConverters.RegexRemover Instance = new EagleConverters.RegexRemover();
        }
        /// <summary>
        /// Predicate that matches elements whose full name text equals name with ordinal
        /// comparison. For namespaced elements that text includes the namespace in braces.
        /// </summary>
        [Serializable]
        internal sealed class ElementNameMatcher : FSharpFunc<XElement, bool>
        {
            public string name;

            [DebuggerNonUserCode]
            internal ElementNameMatcher(string name)
            {
                this.name = name;
            }
            /// <summary>
            /// Uses XName.ToString, not LocalName, so a namespaced element does not match its bare
            /// name.
            /// </summary>
            public override bool Invoke(XElement elem)
            {
                return string.Equals(elem.Name.ToString(), this.name);
            }
        }
        /// <summary>
        /// Predicate that matches an element when the attribute named attr_name, resolved through
        /// Importer.xns, has exactly attr_value.
        /// </summary>
        [Serializable]
        internal sealed class AttrValueMatcher : FSharpFunc<XElement, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Attribute name, passed through xns on every call.
            /// </summary>
            public string attr_name;

            /// <summary>
            /// Value compared with ordinal equality.
            /// </summary>
            public string attr_value;

            [DebuggerNonUserCode]
            internal AttrValueMatcher(CEagleImporter importer, string attr_name, string attr_value)
            {
                this.Importer = importer;
                this.attr_name = attr_name;
                this.attr_value = attr_value;
            }
            /// <summary>
            /// An element without the attribute makes Attribute return null, and reading Value then
            /// throws instead of returning false.
            /// </summary>
            public override bool Invoke(XElement elem)
            {
                return string.Equals(elem.Attribute(this.Importer.xns(this.attr_name)).Value.ToString(), this.attr_value);
            }
        }
        /// <summary>
        /// Innermost link of a two-string action chain: applies the last string and returns Unit.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStage39 : FSharpFunc<string, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, Unit> Inner;

            [DebuggerNonUserCode]
            internal CurriedStage39(FSharpFunc<string, Unit> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns Inner's Unit, so the work happens as a side effect of Inner.
            /// </summary>
            public override Unit Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Outer wrapper for a two-string action; applying the first string returns CurriedStage39.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStage40 : FSharpFunc<string, FSharpFunc<string, Unit>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, Unit>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStage40(FSharpFunc<string, FSharpFunc<string, Unit>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the first string.
            /// </summary>
            public override FSharpFunc<string, Unit> Invoke(string value)
            {
                return new EagleConverters.CurriedStage39(this.Inner.Invoke(value));
            }
        }
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class DesignatorCoordSequence : GeneratedSequenceBase<double>
        {
            /// <summary>
            /// Importer for a lazy sequence of four doubles read from an element: x, y, dx, dy, one
            /// attribute per step through GetAttrDoubleNative. It uses the same state machine and
            /// cleanup as the other coordinate sequences.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Element whose attributes are read.
            /// </summary>
            public XElement elem;

            /// <summary>
            /// Name-list enumerator; null before the start and after the end.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<string> @enum;

            /// <summary>
            /// 0 fresh, 1 started, 2 yielded, 3 finished.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateIndex;

            /// <summary>
            /// Last value read.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public double current;

            public DesignatorCoordSequence(CEagleImporter importer, XElement elem, IEnumerator<string> @enum, int stateIndex, double current)
            {
                this.Importer = importer;
                this.elem = elem;
                this.@enum = @enum;
                this.StateIndex = stateIndex;
                this.current = current;
            }

            /// <summary>
            /// Yields four values in name order, then 0 on every later call.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<double> next)
            {
                if (this.StateIndex != 3)
                {
                    if (this.StateIndex != 1)
                    {
                        if (this.StateIndex != 2)
                        {
                            // Positions are fixed: x and y first, then dx and dy.
                            IEnumerable<string> attrNames = ListModule.OfArray(new[] { "x", "y", "dx", "dy" });
                            this.@enum = attrNames.GetEnumerator();
                            this.StateIndex = 1;
                        }
                        if (this.@enum.MoveNext())
                        {
                            string attrName = this.@enum.Current;
                            this.StateIndex = 2;
                            this.current = this.Importer.GetAttrDoubleNative(attrName, this.elem);
                            return 1;
                        }
                    }
                    // End of the names: the enumerator is disposed and cleared.
                    this.StateIndex = 3;
                    LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                    this.@enum = null;
                }
                this.current = 0.0;
                return 0;
            }

            /// <summary>
            /// Marks the sequence done, disposes any open enumerator, then rethrows a disposal
            /// error.
            /// </summary>
            public override void Close()
            {
                Exception closeError = null;
                while (this.StateIndex != 3)
                {
                    try
                    {
                        if (this.StateIndex != 0)
                        {
                            this.StateIndex = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                        }
                        this.StateIndex = 3;
                        this.current = 0.0;
                    }
                    catch (Exception ex)
                    {
                        closeError = ex;
                    }
                }
                if (closeError != null)
                {
                    throw closeError;
                }
            }

            /// <summary>
            /// True only in states 1 and 2.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.StateIndex)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }
            /// <summary>
            /// Value from the last successful step.
            /// </summary>
            [DebuggerNonUserCode]
            public override double LastGenerated
            {
                get { return this.current; }
            }
            /// <summary>
            /// New instance in state 0 over the same element.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<double> GetFreshEnumerator()
            {
                return new EagleConverters.DesignatorCoordSequence(this.Importer, this.elem, null, 0, 0.0);
            }
        }
        /// <summary>
        /// Innermost link of a six-argument format chain: applies the final double.
        /// </summary>
        [Serializable]
        internal sealed class SmdFormat1 : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal SmdFormat1(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns the formatted text.
            /// </summary>
            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies the fifth argument, a double.
        /// </summary>
        [Serializable]
        internal sealed class SmdFormat2 : FSharpFunc<double, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal SmdFormat2(FSharpFunc<double, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Wraps the last step in SmdFormat1.
            /// </summary>
            public override FSharpFunc<double, string> Invoke(double value)
            {
                return new EagleConverters.SmdFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the fourth argument, an int.
        /// </summary>
        [Serializable]
        internal sealed class SmdFormat3 : FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>> Inner;

            [DebuggerNonUserCode]
            internal SmdFormat3(FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns SmdFormat2 for the two remaining doubles.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, string>> Invoke(int value)
            {
                return new EagleConverters.SmdFormat2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the third argument, a double.
        /// </summary>
        [Serializable]
        internal sealed class SmdFormat4 : FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>> Inner;

            [DebuggerNonUserCode]
            internal SmdFormat4(FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Next link expects the int.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>> Invoke(double value)
            {
                return new EagleConverters.SmdFormat3(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the second argument, a double.
        /// </summary>
        [Serializable]
        internal sealed class SmdFormat5 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal SmdFormat5(FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Passes on a wrapper expecting four more arguments.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>> Invoke(double value)
            {
                return new EagleConverters.SmdFormat4(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for a format taking a string, two doubles, an int and two doubles, applied
        /// in that order.
        /// </summary>
        [Serializable]
        internal sealed class SmdFormat6 : FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>> Inner;

            [DebuggerNonUserCode]
            internal SmdFormat6(FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the leading string.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>> Invoke(string value)
            {
                return new EagleConverters.SmdFormat5(this.Inner.Invoke(value));
            }
        }
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class HoleCoordSequence : GeneratedSequenceBase<double>
        {
            /// <summary>
            /// Importer for a lazy sequence of x, y and drill read from an element, one attribute
            /// per step. It uses the same state machine as the other coordinate sequences.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Element supplying the three attributes.
            /// </summary>
            public XElement elem;

            /// <summary>
            /// Enumerator over the three names.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<string> @enum;

            /// <summary>
            /// 0 fresh, 1 started, 2 yielded, 3 finished.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateIndex;

            /// <summary>
            /// Last value read.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public double current;

            public HoleCoordSequence(CEagleImporter importer, XElement elem, IEnumerator<string> @enum, int stateIndex, double current)
            {
                this.Importer = importer;
                this.elem = elem;
                this.@enum = @enum;
                this.StateIndex = stateIndex;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 three times, then 0 on every later call.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<double> next)
            {
                if (this.StateIndex != 3)
                {
                    if (this.StateIndex != 1)
                    {
                        if (this.StateIndex != 2)
                        {
                            // Positions: x, y, then drill.
                            IEnumerable<string> attrNames = ListModule.OfArray(new[] { "x", "y", "drill" });
                            this.@enum = attrNames.GetEnumerator();
                            this.StateIndex = 1;
                        }
                        if (this.@enum.MoveNext())
                        {
                            string attrName = this.@enum.Current;
                            this.StateIndex = 2;
                            this.current = this.Importer.GetAttrDoubleNative(attrName, this.elem);
                            return 1;
                        }
                    }
                    // End of the list: dispose and clear the enumerator.
                    this.StateIndex = 3;
                    LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                    this.@enum = null;
                }
                this.current = 0.0;
                return 0;
            }

            /// <summary>
            /// Marks the sequence done before disposing, and rethrows afterwards if disposal
            /// failed.
            /// </summary>
            public override void Close()
            {
                Exception closeError = null;
                while (this.StateIndex != 3)
                {
                    try
                    {
                        if (this.StateIndex != 0)
                        {
                            this.StateIndex = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                        }
                        this.StateIndex = 3;
                        this.current = 0.0;
                    }
                    catch (Exception ex)
                    {
                        closeError = ex;
                    }
                }
                if (closeError != null)
                {
                    throw closeError;
                }
            }

            /// <summary>
            /// Tells the consumer whether Close has an enumerator to release.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.StateIndex)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }
            /// <summary>
            /// Valid right after a step that returned 1.
            /// </summary>
            [DebuggerNonUserCode]
            public override double LastGenerated
            {
                get { return this.current; }
            }
            /// <summary>
            /// Fresh state machine over the same element.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<double> GetFreshEnumerator()
            {
                return new EagleConverters.HoleCoordSequence(this.Importer, this.elem, null, 0, 0.0);
            }
        }
        /// <summary>
        /// Innermost link of a six-argument format: applies the last double.
        /// </summary>
        [Serializable]
        internal sealed class PadFormat1 : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal PadFormat1(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns the finished text.
            /// </summary>
            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies the fifth argument, a double.
        /// </summary>
        [Serializable]
        internal sealed class PadFormat2 : FSharpFunc<double, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal PadFormat2(FSharpFunc<double, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Wraps the last step.
            /// </summary>
            public override FSharpFunc<double, string> Invoke(double value)
            {
                return new EagleConverters.PadFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the int argument.
        /// </summary>
        [Serializable]
        internal sealed class PadFormat3 : FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>> Inner;

            [DebuggerNonUserCode]
            internal PadFormat3(FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns PadFormat2 for the two trailing doubles.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, string>> Invoke(int value)
            {
                return new EagleConverters.PadFormat2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the third argument, a double.
        /// </summary>
        [Serializable]
        internal sealed class PadFormat4 : FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>> Inner;

            [DebuggerNonUserCode]
            internal PadFormat4(FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Next link expects the int.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>> Invoke(double value)
            {
                return new EagleConverters.PadFormat3(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the second argument, a double.
        /// </summary>
        [Serializable]
        internal sealed class PadFormat5 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal PadFormat5(FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Passes on a wrapper needing four more arguments.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>> Invoke(double value)
            {
                return new EagleConverters.PadFormat4(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for a format taking a string, two doubles, an int and two doubles, in that
        /// order.
        /// </summary>
        [Serializable]
        internal sealed class PadFormat6 : FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>> Inner;

            [DebuggerNonUserCode]
            internal PadFormat6(FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the leading string.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>> Invoke(string value)
            {
                return new EagleConverters.PadFormat5(this.Inner.Invoke(value));
            }
        }
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class PadDrillCoordSequence : GeneratedSequenceBase<double>
        {
            /// <summary>
            /// Importer for another lazy x, y, drill sequence with the same three names and order
            /// as HoleCoordSequence, read one attribute per step.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Element read by the sequence.
            /// </summary>
            public XElement elem;

            /// <summary>
            /// Enumerator over the three names.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<string> @enum;

            /// <summary>
            /// 0 fresh, 1 started, 2 yielded, 3 finished.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateIndex;

            /// <summary>
            /// Last value read.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public double current;

            public PadDrillCoordSequence(CEagleImporter importer, XElement elem, IEnumerator<string> @enum, int stateIndex, double current)
            {
                this.Importer = importer;
                this.elem = elem;
                this.@enum = @enum;
                this.StateIndex = stateIndex;
                this.current = current;
            }

            /// <summary>
            /// Three values, then 0 from every later call.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<double> next)
            {
                if (this.StateIndex != 3)
                {
                    if (this.StateIndex != 1)
                    {
                        if (this.StateIndex != 2)
                        {
                            // Positions: x, y, drill.
                            IEnumerable<string> attrNames = ListModule.OfArray(new[] { "x", "y", "drill" });
                            this.@enum = attrNames.GetEnumerator();
                            this.StateIndex = 1;
                        }
                        if (this.@enum.MoveNext())
                        {
                            string attrName = this.@enum.Current;
                            this.StateIndex = 2;
                            this.current = this.Importer.GetAttrDoubleNative(attrName, this.elem);
                            return 1;
                        }
                    }
                    // Releases the enumerator at the end.
                    this.StateIndex = 3;
                    LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                    this.@enum = null;
                }
                this.current = 0.0;
                return 0;
            }

            /// <summary>
            /// Finishes the sequence and rethrows any error from disposal once the state is final.
            /// </summary>
            public override void Close()
            {
                Exception closeError = null;
                while (this.StateIndex != 3)
                {
                    try
                    {
                        if (this.StateIndex != 0)
                        {
                            this.StateIndex = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                        }
                        this.StateIndex = 3;
                        this.current = 0.0;
                    }
                    catch (Exception ex)
                    {
                        closeError = ex;
                    }
                }
                if (closeError != null)
                {
                    throw closeError;
                }
            }

            /// <summary>
            /// True while an enumerator may be open.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.StateIndex)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }
            /// <summary>
            /// Last yielded value.
            /// </summary>
            [DebuggerNonUserCode]
            public override double LastGenerated
            {
                get { return this.current; }
            }
            /// <summary>
            /// Each enumeration rereads the element from the start.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<double> GetFreshEnumerator()
            {
                return new EagleConverters.PadDrillCoordSequence(this.Importer, this.elem, null, 0, 0.0);
            }
        }
        /// <summary>
        /// Innermost link of a five-argument format: applies the last double.
        /// </summary>
        [Serializable]
        internal sealed class HoleFormat1 : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal HoleFormat1(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns the formatted text.
            /// </summary>
            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Applies the fourth argument, a double.
        /// </summary>
        [Serializable]
        internal sealed class HoleFormat2 : FSharpFunc<double, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal HoleFormat2(FSharpFunc<double, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Wraps the final step.
            /// </summary>
            public override FSharpFunc<double, string> Invoke(double value)
            {
                return new EagleConverters.HoleFormat1(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the int argument.
        /// </summary>
        [Serializable]
        internal sealed class HoleFormat3 : FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>> Inner;

            [DebuggerNonUserCode]
            internal HoleFormat3(FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Returns HoleFormat2 for the two trailing doubles.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<double, string>> Invoke(int value)
            {
                return new EagleConverters.HoleFormat2(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Applies the second argument, a double.
        /// </summary>
        [Serializable]
        internal sealed class HoleFormat4 : FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>> Inner;

            [DebuggerNonUserCode]
            internal HoleFormat4(FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Next link expects the int.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>> Invoke(double value)
            {
                return new EagleConverters.HoleFormat3(this.Inner.Invoke(value));
            }
        }
        /// <summary>
        /// Outer wrapper for a format taking two doubles, an int and two doubles, in that order.
        /// </summary>
        [Serializable]
        internal sealed class HoleFormat5 : FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>> Inner;

            [DebuggerNonUserCode]
            internal HoleFormat5(FSharpFunc<double, FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the first double.
            /// </summary>
            public override FSharpFunc<double, FSharpFunc<int, FSharpFunc<double, FSharpFunc<double, string>>>> Invoke(double value)
            {
                return new EagleConverters.HoleFormat4(this.Inner.Invoke(value));
            }
        }
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed partial class PointCoordSequence : GeneratedSequenceBase<double>
        {
            /// <summary>
            /// Importer for a lazy two-value sequence of x then y read from an element, using the
            /// same state machine as the other coordinate sequences.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public CEagleImporter Importer;

            /// <summary>
            /// Element supplying x and y.
            /// </summary>
            public XElement elem;

            /// <summary>
            /// Enumerator over the two names.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<string> @enum;

            /// <summary>
            /// 0 fresh, 1 started, 2 yielded, 3 finished.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateIndex;

            /// <summary>
            /// Last value read.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public double current;

            public PointCoordSequence(CEagleImporter importer, XElement elem, IEnumerator<string> @enum, int stateIndex, double current)
            {
                this.Importer = importer;
                this.elem = elem;
                this.@enum = @enum;
                this.StateIndex = stateIndex;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 for x, 1 for y, then 0 on every later call.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<double> next)
            {
                if (this.StateIndex != 3)
                {
                    if (this.StateIndex != 1)
                    {
                        if (this.StateIndex != 2)
                        {
                            // Positions: x first, then y.
                            IEnumerable<string> attrNames = ListModule.OfArray(new[] { "x", "y" });
                            this.@enum = attrNames.GetEnumerator();
                            this.StateIndex = 1;
                        }
                        if (this.@enum.MoveNext())
                        {
                            string attrName = this.@enum.Current;
                            this.StateIndex = 2;
                            this.current = this.Importer.GetAttrDoubleNative(attrName, this.elem);
                            return 1;
                        }
                    }
                    // Disposes and clears the name enumerator after y.
                    this.StateIndex = 3;
                    LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                    this.@enum = null;
                }
                this.current = 0.0;
                return 0;
            }

            /// <summary>
            /// Marks the sequence done, disposes if started, and rethrows any disposal error.
            /// </summary>
            public override void Close()
            {
                Exception closeError = null;
                while (this.StateIndex != 3)
                {
                    try
                    {
                        if (this.StateIndex != 0)
                        {
                            this.StateIndex = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<string>>(this.@enum);
                        }
                        this.StateIndex = 3;
                        this.current = 0.0;
                    }
                    catch (Exception ex)
                    {
                        closeError = ex;
                    }
                }
                if (closeError != null)
                {
                    throw closeError;
                }
            }

            /// <summary>
            /// True only in states 1 and 2.
            /// </summary>
            public override bool CheckClose
            {
                get
                {
                    switch (this.StateIndex)
                    {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }
            /// <summary>
            /// Value from the most recent step.
            /// </summary>
            [DebuggerNonUserCode]
            public override double LastGenerated
            {
                get { return this.current; }
            }
            /// <summary>
            /// New instance in state 0 over the same element.
            /// </summary>
            [DebuggerNonUserCode]
            public override IEnumerator<double> GetFreshEnumerator()
            {
                return new EagleConverters.PointCoordSequence(this.Importer, this.elem, null, 0, 0.0);
            }
        }
    }
}
