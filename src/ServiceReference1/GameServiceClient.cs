namespace ProjectTower.ServiceReference1 {
    using System.Diagnostics;
    using System.Data;
    using System.ServiceModel;
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class GameServiceClient : System.ServiceModel.ClientBase<IGameService>, IGameService {
        
        public GameServiceClient() {
        }
        
        public GameServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string SetGameVariable(string name, string value) {
            return base.Channel.SetGameVariable(name, value);
        }
        
        public string DeleteGameVariable(string name) {
            return base.Channel.DeleteGameVariable(name);
        }
        
        public string GetGameVariable(string name) {
            return base.Channel.GetGameVariable(name);
        }
        
        public string AddToGameVariable(string name, string value) {
            return base.Channel.AddToGameVariable(name, value);
        }
        
        public string SubtractFromGameVariable(string name, string value) {
            return base.Channel.SubtractFromGameVariable(name, value);
        }
        
        public string AddMessage(string author, string message, int x, int y, string recipient) {
            return base.Channel.AddMessage(author, message, x, y, recipient);
        }
        
        public System.Data.DataSet GetCloseMessages(int x, int y, int range) {
            return base.Channel.GetCloseMessages(x, y, range);
        }
        
        public System.Data.DataSet GetCloseMessagesMod(int x, int y, int range, int mod, int modVal) {
            return base.Channel.GetCloseMessagesMod(x, y, range, mod, modVal);
        }
        
        public string AddSequence(string author, string equipment, string sequence, int x, int y) {
            return base.Channel.AddSequence(author, equipment, sequence, x, y);
        }
        
        public System.Data.DataSet GetCloseSequences(int x, int y, int range) {
            return base.Channel.GetCloseSequences(x, y, range);
        }
        
        public System.Data.DataSet GetCloseDeaths(int x, int y, int range) {
            return base.Channel.GetCloseDeaths(x, y, range);
        }
        
        public string GetEvent(string title) {
            return base.Channel.GetEvent(title);
        }
        
        public string SetEvent(string title) {
            return base.Channel.SetEvent(title);
        }
    }
}
