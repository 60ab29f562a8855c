/*
 * ResponseData is the body of a signed status response: version, responder ID, production time,
 * the list of single responses and optional extensions. It overrides Decode and Encode so that the
 * explicitly tagged version can be absent from the input. The absence is remembered in
 * isVersionSet, and Encode then leaves the version out as well. Because of this flag, a decoded
 * object re-encodes with or without a version exactly as it was read. A freshly built object (flag
 * false) encodes without one.
 */
namespace BelmeTo.X509 {
    using System;
    using System.Collections.Generic;
    using BelmeTo;
    using BelmeTo.Exceptions;
    
    
    /// <remarks/>
    public class ResponseData : AsnSequence {
        
        private AsnVersion version;
        
        private ResponderID responderID;
        
        private AsnGeneralizedTime producedAt;
        
        private AsnSequenceOf<SingleResponse> responses;
        
        private Extensions responseExtensions;
        
        /// <summary>
        /// This flag is true only after a Decode in which the version was found. The constructor
        /// and a failed version match leave it false, and Encode then skips the version.
        /// </summary>
        private bool isVersionSet;
        
        public AsnVersion Version {
            get {
                return this.version;
            }
        }
        
        public ResponderID ResponderID {
            get {
                return this.responderID;
            }
        }
        
        public AsnGeneralizedTime ProducedAt {
            get {
                return this.producedAt;
            }
        }
        
        public AsnSequenceOf<SingleResponse> Responses {
            get {
                return this.responses;
            }
        }
        
        public Extensions ResponseExtensions {
            get {
                return this.responseExtensions;
            }
        }
        
        public ResponseData() {
            this.isVersionSet = false;
            this.version = new AsnVersion(0);
            this.responderID = new ResponderID();
            this.producedAt = new AsnGeneralizedTime();
            this.responses = new AsnSequenceOf<SingleResponse>();
            this.responseExtensions = new Extensions();
            this.responseExtensions.SetAsOptional();
            // Version [0] and extensions [1] are explicitly tagged. They are told apart from the
            // untagged fields between them by those context tags.
            this.version.SetExplicitTagged(AsnClass.Context_Specific, 0);
            this.responseExtensions.SetExplicitTagged(AsnClass.Context_Specific, 1);
            members.Add(this.version);
            members.Add(this.responderID);
            members.Add(this.producedAt);
            members.Add(this.responses);
            members.Add(this.responseExtensions);
        }
        
        internal override void Decode(Asn1Stream str) {
            // GenericDecode consumes this sequence's own header from str. Every member then reads
            // in turn from one shared stream over the contents, so a member that fails to match
            // does not advance it and the next member tries the same bytes.
            Asn1Stream tmpStr = new Asn1Stream(GenericDecode(str));
            // The flag starts out true and is only cleared if the version member fails to match.
            // For example, in input whose first element is the responder ID, AsnVersion throws
            // AsnUnmatchException, the flag becomes false, and responderID then decodes those same
            // bytes.
            this.isVersionSet = true;
            foreach (AsnType asnObj in this.members) {
                try {
                    asnObj.Decode(tmpStr);
                }
                catch (AsnUnmatchException e) {
                    // The version gets its own branch because it is not marked optional. Without
                    // this branch, a missing version would be rethrown as a decode failure.
                    if ((asnObj is AsnVersion)) {
                        this.isVersionSet = false;
                    }
                    else if ((asnObj.Optional || asnObj.AtDefault())) {
                        continue;
                    }
                    else {
                        throw e;
                    }
                }
                catch (InvalidOperationException e) {
                    // An InvalidOperationException or an out-of-range error on an optional or
                    // defaulted member is treated as that member being absent. On a required
                    // member the exception propagates.
                    if ((asnObj.Optional || asnObj.AtDefault())) {
                        continue;
                    }
                    else {
                        throw e;
                    }
                }
                catch (AsnOutofRangeException e) {
                    if ((asnObj.Optional || asnObj.AtDefault())) {
                        continue;
                    }
                    else {
                        throw e;
                    }
                }
            }
        }
        
        public override byte[] Encode() {
            if ((this.members.Count == 0)) {
                throw new AsnUninitializedException();
            }
            List<byte> contents = new List<byte>();
            foreach (AsnType asnObj in this.members) {
                byte[] asnBytes;
                try {
                    // The version is skipped before its Encode is called, so a version that was
                    // absent at decode time is not written.
                    if (((asnObj is AsnVersion) 
                                && (this.isVersionSet == false))) {
                        continue;
                    }
                    else {
                        asnBytes = asnObj.Encode();
                    }
                }
                catch (AsnUninitializedException e) {
                    if (asnObj.Optional) {
                        continue;
                    }
                    else {
                        throw e;
                    }
                }
                catch (AsnDefaultValueException) {
                    continue;
                }
                contents.AddRange(asnBytes);
            }
            // contentBytes is filled before AtDefault and combineEncodings are called. It is reset
            // to null after use, so no content bytes stay on the object between calls.
            contentBytes = contents.ToArray();
            if (AtDefault()) {
                // If the sequence as a whole is at its default, Encode returns an empty array
                // instead of a header with contents.
                return new byte[0];
            }
            byte[] totalBytes = combineEncodings(contentBytes);
            contentBytes = null;
            return totalBytes;
        }
    }
}
